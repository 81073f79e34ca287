// The ids that the Android build makes from Resources/ (aapt gives them these values); only
// those that the code reads are here.
namespace Carousel.Droid
{
    public partial class Resource
    {
        public partial class Style
        {
            public const int MainTheme = 0x7f030000;
        }
    }
}
