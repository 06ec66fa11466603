/*
 * Result of cleaning image folders: for each directory, its path, a file count and the file names,
 * collected into a single list for the view.
 */
using System.Collections.Generic;
using System.Web;

namespace Trellis.Models
{
    public class CleanedDirectoryModel
    {
        public string DirectoryPath { get; set; }
        public int TotalFiles { get; set; }
        public IList<string> FileNames { get; set; }
    }

    public class CleanImagesDirectoryResultViewModel
    {
        public IList<CleanedDirectoryModel> CleanedDirectories { get; set; }
    }
}
