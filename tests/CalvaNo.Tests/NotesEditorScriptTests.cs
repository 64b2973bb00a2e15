using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using CalvaNo.Helpers;
using Xamarin.Forms;
using Xunit;

namespace CalvaNo.Tests
{
    /// <summary>The Android notes editor script against the page the shared Notes page builds, in headless Chromium.</summary>
    public class NotesEditorScriptTests : PhoneTest
    {
        [Fact]
        public async Task TypingIntoANoteBoxAndABlankReachesTheBridge()
        {
            await StartSignedIn();
            var notes = new Views.Notes(101, false);
            await App.MainPage.Navigation.PushModalAsync(notes);
            var webView = notes.FindByName<CustomWebView>("webView");
            await Until(() => webView.IsVisible);
            // The test expects the view's source to be HTML built in code rather than a URL, so
            // the markup is available as a string once the view is visible.
            var html = ((HtmlWebViewSource)webView.Source).Html;

            // The test page: a bridge that records what it receives, then the injected start and
            // typing into the first note box and the first fill-in blank.
            var dir = Directory.CreateTempSubdirectory("notes-page").FullName;
            File.Copy(Path.Combine(RepoRoot(), "002_CalvaNoDroid", "Assets", "zalvitiaMobileEditor.js"), Path.Combine(dir, "zalvitiaMobileEditor.js"));
            // The bridge goes at the start of head so jsBridge exists before any page script runs.
            // The injection runs at the end of body, before the typing, so its handlers are
            // already attached when execCommand inserts text as keyboard input would.
            var page = html
                .Replace("<head>", "<head><script>var received = []; var jsBridge = { invokeSaveAction: function (d) { received.push(d); } };</script>")
                .Replace("</body>", "<script>" + Source.InjectionJS + @"
                    var note = document.querySelector('.note'), blank = document.querySelector('.fillInBlank');
                    note.focus(); document.getSelection().selectAllChildren(note); document.execCommand('insertText', false, 'typed note');
                    blank.focus(); blank.select(); document.execCommand('insertText', false, 'typed');
                    var out = document.createElement('pre'); out.id = 'received';
                    out.textContent = [note.id, blank.id].concat(received).join('\n'); document.body.appendChild(out);
                    </script></body>");
            File.WriteAllText(Path.Combine(dir, "notes.html"), page);

            var dom = await DumpDom(Path.Combine(dir, "notes.html"));

            // Singleline lets the capture span newlines. The first two lines are the note and
            // blank ids, and the rest are payloads in the form id|||text.
            var lines = Regex.Match(dom, "<pre id=\"received\">(.*?)</pre>", RegexOptions.Singleline).Groups[1].Value.Split('\n');
            var (noteId, blankId, received) = (lines[0], lines[1], lines.Skip(2).ToList());
            // The note payload is only checked for its id prefix and the typed text, because the
            // box's content may carry markup; the blank's payload must match exactly.
            Assert.Contains(received, r => r.StartsWith(noteId + "|||") && r.Contains("typed note"));
            Assert.Contains(blankId + "|||typed", received);
        }

        static async Task<string> DumpDom(string file)
        {
            // --dump-dom prints the DOM after load to standard output, and a fresh user data
            // folder per run keeps runs apart.
            var chromium = Process.Start(new ProcessStartInfo("/usr/bin/chromium",
                "--headless --no-sandbox --disable-gpu --disable-quic --no-first-run --disable-background-networking " +
                "--disable-component-update --disable-sync --allow-file-access-from-files " +
                $"--user-data-dir={Directory.CreateTempSubdirectory("chromium").FullName} --dump-dom file://{file}")
            { RedirectStandardOutput = true, RedirectStandardError = true });
            // Output is read to the end before waiting for exit, so a full pipe cannot stall the
            // child process.
            var dom = await chromium.StandardOutput.ReadToEndAsync();
            await chromium.WaitForExitAsync();
            return dom;
        }

        static string RepoRoot()
        {
            var dir = new DirectoryInfo(System.AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "CalvaNo.sln")))
                dir = dir.Parent;
            return dir.FullName;
        }
    }
}
