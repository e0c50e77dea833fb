/*
 * Holds a command's result object and a processing-error flag.
 */
namespace POPsService.Models
{
    public class Response
    {
        public bool CommandProcessError { get; set; }
        public object CommandResult { get; set; }
    }
}
