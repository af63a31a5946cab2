// Stand-in for the FluentCommandLineParser package (namespace Fclp), which the registry here does not
// serve: only the members that this tool calls.
namespace Fclp
{
    public class CommandLineParserResult : ICommandLineParserResult
    {
        public bool HasErrors => !string.IsNullOrEmpty(ErrorText);
        public string ErrorText { get; set; }
        public bool HelpCalled { get; set; }
        public bool EmptyArgs { get; set; }
    }
}
