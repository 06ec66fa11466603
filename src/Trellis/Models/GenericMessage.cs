using System.Web;

namespace Trellis.Models
{
	/// <summary>
	/// Classe utilizzata per mostrare messaggi generici
	/// </summary>
	public class GenericMessage
    {
        /// <summary>
        /// Heading shown above the message text.
        /// </summary>
        public string Title { get; set; }
		public string Message { get; set; }
    }
}
