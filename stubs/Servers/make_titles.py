# Stand-in data maker: writes data/catalogue.json, the catalogue that the servers' Program.cs serves.
import hashlib, json, random

r = random.Random(7)
ADJ = "Silent Red Broken Golden Hidden Last Frozen Wild Quiet Dark Bright Lost".split()
NOUN = "Harbor River Crown Garden Signal Winter Road Mirror Island Letter Storm Echo".split()
GENRES = "Action Drama Comedy Thriller Romance Horror Sci-Fi Adventure Mystery Animation".split()
COUNTRIES = "USA UK France Japan Korea Spain Italy Germany".split()
FIRST = "Mara Leo Ines Tomas Yuki Ana Oscar Mina Felix Clara Hugo Nora Ivan Lena Pablo".split()
LAST = "Voss Reyes Kato Brandt Moreau Park Silva Lindqvist".split()
CATS = ["movie"] * 70 + ["western"] * 25 + ["anime"] * 25

names = r.sample([f"{f} {l}" for f in FIRST for l in LAST], 60)
actors = [{"id": f"p{i + 1:02}", "name": n, "order": i + 1, **({"photo": "cover.jpg"} if i % 4 else {})}
          for i, n in enumerate(names)]
titles = r.sample([f"{a} {n}" for a in ADJ for n in NOUN], len(CATS))

def desc(i, t, g, c):
    d = {"en": f"{t}: a {g.lower()} story from {c}.",
         "es": f"{t}: una historia de {c}.",
         "fr": f"{t} : une histoire de {c}.",
         "ko": f"{t}: {c}의 이야기.",
         "ja": f"{t}：{c}の物語。"}
    if i % 15 == 0: return d
    if i % 13 == 0: return {"ja" if i % 2 else "es": d["ja" if i % 2 else "es"]}
    return {"en": d["en"]}

out = []
for i, (t, cat) in enumerate(zip(titles, CATS), 1):
    g = r.sample(GENRES, r.choice([1, 2]))
    c = r.choice(COUNTRIES)
    cast = [] if i % 10 == 0 else r.sample([a["id"] for a in actors[1:]], r.randint(1, 8))
    if i <= 62 and i % 10: cast.insert(0, "p01")
    out.append({
        "id": f"t{i:03}", "title": t, "year": r.randint(1990, 2025), "category": cat,
        "genres": g, "country": c, "score": 0 if i % 17 == 0 else round(r.uniform(5, 9), 1),
        "views": r.randint(100, 50000), "actors": cast, "desc": desc(i, t, g[0], c),
        "stream": None if i in (40, 90) else "lost.mp4" if i % 11 == 0 else "sample.mp4",
        "trailer": "sample.mp4" if i % 3 == 0 else "lost-trailer.mp4" if i % 7 == 0 else None,
        "minutes": 0 if i % 19 == 0 else r.randint(80, 150),
        "imdb": f"tt9{i:06}", "hash": hashlib.md5(t.encode()).hexdigest()[:16]})

with open("data/catalogue.json", "w", encoding="utf-8") as f:
    json.dump({"categories": ["movie", "western", "anime"], "actors": actors, "titles": out},
              f, ensure_ascii=False, separators=(",", ":"))
