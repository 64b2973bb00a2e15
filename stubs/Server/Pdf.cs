// Stand-in for the church's back-end and blob storage: renders a member's sermon notes to PDF (PDFsharp, WinAnsi text, uncompressed).
using System.Net;
using System.Text.RegularExpressions;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;

namespace CalvaNo.Server;

/// <summary>Each line's same-font words are drawn with one Tj, so a note's text can be found verbatim in the PDF bytes.</summary>
public static partial class Pdf
{
    static readonly object Gate = new();
    const double Margin = 50;

    public static byte[] Render(SermonNotesDoc d)
    {
        lock (Gate)
        {
            GlobalFontSettings.FontResolver ??= new Fonts();
            var doc = new PdfDocument();
            doc.Options.CompressContentStreams = false;
            doc.Info.Title = d.Title ?? "Sermon notes";
            var w = new Writer(doc);
            w.Para([(d.Title ?? "", w.Font(16, true, false))], center: true);
            w.Para([(d.SubTitle ?? "", w.Font(11, false, true))], center: true);
            w.Para([($"{d.DateGiven} - {d.Church}", w.Font(10, false, true))], center: true);
            w.Gap(12);
            var run = new List<(string, XFont)>();
            int? order = null;
            void Flush() { if (run.Count > 0) w.Para(run); run = []; }
            foreach (var f in d.NoteFragments.OrderBy(f => f.NoteOrder).ThenBy(f => f.FragmentIdx))
            {
                if (f.FragType == "L") { Flush(); w.Gap(8); continue; }
                if (f.FragType == "C")
                {
                    Flush();
                    foreach (var line in PlainLines(f.Text)) w.Para([(line, w.Font(11, false, true))], indent: 18);
                    continue;
                }
                if (order != f.NoteOrder) { Flush(); w.Gap(6); }
                order = f.NoteOrder;
                var text = Plain(f.Text);
                run.Add(f.HasData == 1
                    ? (text.Length > 0 ? text : new string('_', Math.Clamp(f.CharCount, 4, 30)), w.Font(11, true, false))
                    : (text, w.Font(11, f.FontStyle is "b" or "bi", f.FontStyle is "i" or "bi")));
            }
            Flush();
            w.Done();
            using var ms = new MemoryStream();
            doc.Save(ms);
            return ms.ToArray();
        }
    }

    static string Plain(string html) => string.Join(" ", PlainLines(html));
    static IEnumerable<string> PlainLines(string html) =>
        WebUtility.HtmlDecode(Tags().Replace(Breaks().Replace(html ?? "", "\n"), "")).Replace('\u00a0', ' ')
            .Split('\n').Select(l => Spaces().Replace(l, " ").Trim()).Where(l => l.Length > 0);
    [GeneratedRegex(@"<br\s*/?>|</div>|</p>|</li>", RegexOptions.IgnoreCase)] private static partial Regex Breaks();
    [GeneratedRegex(@"<[^>]*>")] private static partial Regex Tags();
    [GeneratedRegex(@"\s+")] private static partial Regex Spaces();
    [GeneratedRegex(@"(\s*)(\S+)")] private static partial Regex Word();

    /// <summary>Lays out words on pages; a paragraph is a list of (text, font) runs wrapped to the page width.</summary>
    sealed class Writer(PdfDocument doc)
    {
        XGraphics g;
        PdfPage page;
        double y;
        readonly Dictionary<(double, bool, bool), XFont> fonts = [];

        public XFont Font(double size, bool bold, bool italic) => fonts.TryGetValue((size, bold, italic), out var f) ? f
            : fonts[(size, bold, italic)] = new XFont("DejaVu Sans", size, (bold ? XFontStyleEx.Bold : 0) | (italic ? XFontStyleEx.Italic : 0),
                new XPdfFontOptions(PdfFontEncoding.WinAnsi));

        void NewPage() { g?.Dispose(); page = doc.AddPage(); g = XGraphics.FromPdfPage(page); y = Margin; }
        public void Gap(double h) => y += h;
        public void Done() { if (g == null) NewPage(); g.Dispose(); }

        public void Para(List<(string Text, XFont Font)> runs, double indent = 0, bool center = false)
        {
            if (g == null) NewPage();
            // words keep whether a space comes before them: inside a run as written; between runs (text and blanks) always,
            // unless the next run starts with punctuation
            var words = new List<(string W, XFont F, bool Space)>();
            foreach (var (text, font) in runs)
            {
                var first = true;
                foreach (Match m in Word().Matches(text ?? ""))
                {
                    words.Add((m.Groups[2].Value, font, m.Groups[1].Length > 0 || (first && !".,;:!?)".Contains(m.Groups[2].Value[0]))));
                    first = false;
                }
            }
            var width = page.Width.Point - 2 * Margin - indent;
            var line = new List<(string W, XFont F, bool Space)>();
            double lineW = 0;
            foreach (var word in words)
            {
                var ww = g.MeasureString((line.Count > 0 && word.Space ? " " : "") + word.W, word.F).Width;
                if (line.Count > 0 && lineW + ww > width) { Line(line, indent, center, width); line = []; lineW = g.MeasureString(word.W, word.F).Width; }
                else lineW += ww;
                line.Add(word);
            }
            if (line.Count > 0) Line(line, indent, center, width);
        }

        void Line(List<(string W, XFont F, bool Space)> words, double indent, bool center, double width)
        {
            var h = words.Max(w => w.F.GetHeight()) * 1.2;
            if (y + h > page.Height.Point - Margin) NewPage();
            // consecutive words in the same font become one string, drawn in one call
            var segs = new List<(string S, XFont F)>();
            foreach (var (w, f, sp) in words)
                if (segs.Count > 0 && segs[^1].F == f) segs[^1] = (segs[^1].S + (sp ? " " : "") + w, f);
                else segs.Add(((segs.Count > 0 && sp ? " " : "") + w, f));
            var total = segs.Sum(s => g.MeasureString(s.S, s.F).Width);
            var x = Margin + indent + (center ? Math.Max(0, (width - total) / 2) : 0);
            foreach (var (str, f) in segs)
            {
                g.DrawString(str, f, XBrushes.Black, x, y + f.GetHeight(), XStringFormats.BaseLineLeft);
                x += g.MeasureString(str, f).Width;
            }
            y += h;
        }
    }

    /// <summary>DejaVu Sans from the system (Debian package fonts-dejavu-core, or CALVANO_FONT_DIR); else the package's own Segoe WP.</summary>
    sealed class Fonts : IFontResolver
    {
        static readonly string Dir = Environment.GetEnvironmentVariable("CALVANO_FONT_DIR") ?? "/usr/share/fonts/truetype/dejavu";
        static bool HasDejaVu => File.Exists(Path.Combine(Dir, "DejaVuSans.ttf"));

        public FontResolverInfo ResolveTypeface(string family, bool bold, bool italic) => HasDejaVu
            ? new FontResolverInfo("DejaVuSans" + (bold ? "-Bold" : "") + (italic ? (bold ? "Oblique" : "-Oblique") : ""))
            : new FontResolverInfo(bold ? "SegoeWP-Bold" : "SegoeWP", false, italic);

        public byte[] GetFont(string face) => face.StartsWith("SegoeWP")
            ? (face == "SegoeWP-Bold" ? PdfSharp.WPFonts.FontDataHelper.SegoeWPBold : PdfSharp.WPFonts.FontDataHelper.SegoeWP)
            : File.ReadAllBytes(Path.Combine(Dir, face + ".ttf"));
    }
}
