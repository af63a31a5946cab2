// Stand-in for the FluentCommandLineParser package (namespace Fclp), which the registry here does not
// serve: only the members that this tool calls.
namespace Fclp
{
    public interface ICommandLineParserResult
    {
        bool HasErrors { get; }
        string ErrorText { get; }
        bool HelpCalled { get; }
        bool EmptyArgs { get; }
    }
}
