using System.Threading.Tasks;

namespace Core.Html
{
    public static class DdxMessageExtensions
    {
        /// <summary>
        /// A command to the page with several arguments: they go to the page as one array, in
        /// order. The returned task has ended once the command is handed to the page.
        /// </summary>
        public static Task Invoke(this DdxMessage.Delegate toUi, IHtmlProvider provider, string command, params object[] args)
        {
            toUi(provider, command, args);
            return Task.CompletedTask;
        }
    }
}
