/*
 * Request and result models for zipping error logs. The request needs an end date; the result
 * reports the zip file name, how many files went in, and that end date.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Web;

namespace Trellis.Models
{
    public class ZipErrorlogsResultViewModel
    {
        public string ZipfileName { get; set; }
        public int TotalFiles { get; set; }
        public DateTime EndDate { get; set; }
    }

    public class ZipErrorlogsViewModel
    {
        [Required(ErrorMessage = "Einddatum voor de oudste errorlogfile die gezipt moet worden is niet opgegeven.")]
        [Display(Name = "Einddatum")]
        public DateTime EndDate { get; set; }
    }
}
