/*
 * Lists integer sermon IDs for the church given by CG; the list starts empty.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace CalvaNo.Models
{
    public class MemberSermonIDs
    {
        public MemberSermonIDs()
        {
            IDs = new List<int>();
        }
        public string CG { get; set; }

        public List<int> IDs { get; set; }
    }
}
