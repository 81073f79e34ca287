/*
 * Holds the start URL, with a query flag marking mobile access, for shared code.
 */
namespace Carousel
{
    public static class SharedConstants 
    {
        public static string StartPage = "https://www.storefront.example/?isMobile=true";
    }
}
