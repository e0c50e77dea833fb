/*
 * Carries a command name, argument objects and a source address.
 */
namespace POPsService.Models
{
    public class Request
    {
        public string CommandName { get; set; }
        public object[] CommandData { get; set; }
        public string SourceAddress { get; set; }
    }
}
