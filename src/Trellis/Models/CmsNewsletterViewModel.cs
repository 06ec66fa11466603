/*
 * Extends CmsBaseViewModel with a newsletter template, subscriber table name and send details.
 */
using System;

namespace Trellis.Models {
    public class CmsNewsletterViewModel : CmsBaseViewModel {
        public string Template { get; set; }
        public string SubscribersTableName { get; set; }
        public int TabId { get; set; }
        public object RowId { get; set; }
        /// <summary>
        /// Null is allowed here and in SendCount.
        /// </summary>
        public DateTime? DateSent { get; set; }
        public int? SendCount { get; set; }
    }
}
