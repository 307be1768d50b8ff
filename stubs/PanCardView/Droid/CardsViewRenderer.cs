// Stand-in for the PanCardView package's Android part (CardsViewRenderer): there is no renderer to
// keep from the linker, so PreserveCardsView does nothing.
namespace PanCardView.Droid
{
    public static class CardsViewRenderer
    {
        public static void PreserveCardsView()
        {
        }
    }
}
