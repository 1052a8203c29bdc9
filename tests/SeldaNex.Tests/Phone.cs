using System;
using System.IO;
using System.Reflection;
using SeldaNex;
using SeldaNex.Library;
using WindowsPhone;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SeldaNex.Tests
{
    // Starts SeldaNex on the stand-in phone as the console does, with the app's statics as a new
    // process has them.
    static class Phone
    {
        public static string Run(string input, params string[] args)
        {
            InputManager.Instance.CurrentInputBlockType = InputManager.CurrentInputBlock.None;
            InputManager.Instance.StringBuffer = string.Empty;
            App.PageSavedData = null;
            App.CurrentSeldaNexPage = App.CurrentPage.None;
            App.Orientation = default;
            typeof(App).GetField("Application_DeactivatedReflactor", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            var output = new StringWriter();
            PhoneHost.Run(typeof(App), args, new StringReader(input), output);
            return output.ToString();
        }

        // A phone on which the app has kept nothing yet.
        public static string Fresh(string input, params string[] args)
        {
            var storage = Path.Combine(AppContext.BaseDirectory, "IsolatedStorage");
            if (Directory.Exists(storage))
                Directory.Delete(storage, true);
            return Run(input, args);
        }

        // The screen printed last.
        public static string LastScreen(string output)
        {
            return output.Substring(output.LastIndexOf("== /", StringComparison.Ordinal));
        }
    }
}
