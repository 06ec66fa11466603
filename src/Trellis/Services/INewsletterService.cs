/*
 * Every operation identifies the newsletter by row id and newsletter name, and returns a string.
 */
namespace Trellis.Services
{
    public interface INewsletterService
    {
        string Preview(int rowId, string newsletterName);
        string SendTest(int rowId, string newsletterName, string emailAddress);
        string SendAll(int rowId, string newsletterName, string filter);
    }
}
