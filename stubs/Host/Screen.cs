// Part of the headless phone: reads the screen the way a user would, as the page on top and the
// texts it shows (hidden elements left out).
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace CalvaNo.Host
{
    public static class Screen
    {
        /// <summary>The page type (with the tabs of a tab page) and the visible texts of the page on top.</summary>
        public static List<string> Read(Application app)
        {
            var lines = new List<string>();
            var main = app.MainPage;
            var top = HeadlessPlatform.Top(app);
            lines.Add("page: " + top?.GetType().Name);
            if (main is TabbedPage tabs && main.Navigation.ModalStack.Count == 0)
                lines.Add("tabs: " + string.Join(", ", tabs.Children.Select(c => c.Title)));
            if (top != null)
                Texts(top, lines);
            return lines;
        }

        /// <summary>The visible texts under an element, in layout order.</summary>
        public static List<string> Texts(Element element, List<string> into = null)
        {
            into ??= new List<string>();
            if (element is VisualElement v && !v.IsVisible)
                return into;
            switch (element)
            {
                case Label l when !string.IsNullOrEmpty(l.Text): into.Add(l.Text); break;
                case Button b when !string.IsNullOrEmpty(b.Text): into.Add(b.Text); break;
                case InputView i when !string.IsNullOrEmpty(i.Text): into.Add(i.Text); break;
                case Entry e when !string.IsNullOrEmpty(e.Placeholder): into.Add(e.Placeholder); break;
            }
            if (element is ListView list)
            {
                if (list.Header is Element header)
                    Texts(header, into);
                foreach (var cell in ((ITemplatedItemsView<Cell>)list).TemplatedItems)
                    Texts(cell is ViewCell vc ? vc.View : cell, into);
            }
            foreach (var child in ((IElementController)element).LogicalChildren)
                Texts(child, into);
            return into;
        }
    }
}
