/*
 * Pairs a Tag with a flag saying whether it already existed.
 */
using Logix5000.DataLog;
using FenlevioAutomation.RSLogix5000;

namespace Logix5000.DataLog.ViewModel
{
    public class AddTagCommandParameter
    {
        public bool AlreadyExists { get; set; }

        public Tag AddedTag { get; set; }
    }
}
