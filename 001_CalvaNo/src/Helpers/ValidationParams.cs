using System;
using System.Collections.Generic;

namespace CalvaNo.Helpers
{
    public class ValidationParams
    {
        /// <summary>
        /// required fields as (field label, value) pairs
        /// </summary>
        public KeyValuePair<string, string>[] ReqFlds { get; set; }

        /// <summary>
        /// further checks, each returning an error message or "" when the value is valid
        /// </summary>
        public Func<string>[] FldValidations { get; set; }
    }
}
