/*
 * Factory contract returning an INewsletterService for a table name and path.
 */
namespace Trellis.Services
{
    public interface INewsletterServiceFactory
    {
        INewsletterService GetNewsletterService(string tableName, string absPath);
    }
}
