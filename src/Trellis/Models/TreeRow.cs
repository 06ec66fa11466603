/*
 * One tree node: an id, column strings, and a nested TreeViewModel in Childs.
 */
using System.Collections.Generic;

namespace Trellis.Models {
    public class TreeRow {
        public int Id { get; set; }
        public List<string> Columns { get; set; }
        public TreeViewModel Childs { get; set; }
    }
}
