/*
 * Routing effect looked up under the name Xamarin.RoundEffect, carrying corner radius settings.
 */
using Xamarin.Forms;

namespace Lorrorix.Effects
{
	public class RoundEffect : RoutingEffect
	{
		public float CornerRadius { get; set; }
		public bool UseAutoRadius { get; set; }

        public RoundEffect() : base("Xamarin.RoundEffect")
        {
		}
	}
}
