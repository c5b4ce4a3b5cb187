namespace RennoTra.Common.Models
{
    /// <summary>
    /// An item of a pick list: Data is its code, Name its label, Image its flag or icon.
    /// </summary>
    public class SelectableDto
    {
        public string Image { get; set; }
        public virtual string Data { get; set; }
        public string Name { get; set; }
        public virtual bool IsSelected { get; set; }
    }
}
