/*
 * Outcome of a before or after hook; the defaults let the action proceed and be journaled, with no
 * errors to add.
 */
using System.Collections.Generic;
using CORE.Interfaces;
using CORE.Repositories;

namespace CORE.RequestAndResponses
{
    public class ResultResponse
    {
        public bool Cancel { get; set; } = false;
        public bool CanJournalize { get; set; } = true;
        public List<string> ErrorMessagesToAdd { get; set; } = new List<string>();
    }
}
