/*
 * Outcome shared by API results: a success flag plus an optional message and error list.
 */
using System.Collections.Generic;

namespace GarbeRex.Models
{
    public class ResultBase
    {
        public bool IsSuccess { get; set; }

        public string ErrorMessage { get; set; }

        public IEnumerable<string> Errors { get; set; }
    }
}
