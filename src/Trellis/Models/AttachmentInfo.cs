/*
 * Plain data holder for one attachment record with no behavior of its own: names, descriptive
 * text, placement, sizing limits and a crop rectangle.
 */
namespace Trellis.Models
{
    public class AttachmentInfo {
        public int Id { get; set; }
        public string CmsDescription { get; set; }
        public string OriginalName { get; set; }
        public string Name { get; set; }
        public string Position { get; set; }
        public string Description { get; set; }
        public int MaxWidth { get; set; }
        public float AspectRatio { get; set; }
        public string AttachmentType { get; set; }
        /// <summary>
        /// Crop values are short, so each one holds -32768 to 32767.
        /// </summary>
        public short CropX { get; set; }
        public short CropY { get; set; }
        public short CropWidth { get; set; }
        public short CropHeight { get; set; }
    }
}
