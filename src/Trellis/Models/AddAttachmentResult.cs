/*
 * Enumerates the three outcomes an attachment add can report.
 */
namespace Trellis.Models
{
    public enum AddAttachmentResult
    {
        Added,
        Updated,
        Error
    }
}
