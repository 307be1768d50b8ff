// Stand-in for the PanCardView package (CoverFlowProcessor): the cover-flow settings.
namespace PanCardView.Processors
{
    public class CoverFlowProcessor
    {
        public double ScaleFactor { get; set; }
    }
}
