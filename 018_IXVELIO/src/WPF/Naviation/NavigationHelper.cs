using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using IXVELIO.ProgramPattern;

namespace IXVELIO.WPF.Naviation
{
    /// <summary>
    /// Turns web addresses and file paths inside a text into hyperlinks.
    /// </summary>
    public class NavigationHelper : Singleton<NavigationHelper>
    {
        /// <summary>
        /// The link a hyperlink's context menu was opened for; set on the menu when it opens.
        /// </summary>
        public static readonly DependencyProperty LinkPathProperty = DependencyProperty.RegisterAttached("LinkPath", typeof(object), typeof(NavigationHelper), new PropertyMetadata(null));

        public static object GetLinkPath(DependencyObject obj) => obj.GetValue(LinkPathProperty);

        public static void SetLinkPath(DependencyObject obj, object value) => obj.SetValue(LinkPathProperty, value);

        /// <summary>
        /// http(s)/ftp/file addresses, quoted or bare drive paths (C:\...) and UNC paths (\\server\...).
        /// </summary>
        private static readonly Regex linkRegex = new Regex(
            @"(""[a-zA-Z]:\\[^""\r\n]+""|""\\\\[^""\r\n]+""|(?:https?|ftp|file)://[^\s""<>]+|www\.[^\s""<>]+|[a-zA-Z]:\\[^\s""<>|]+|\\\\[^\s""<>|]+)",
            RegexOptions.IgnoreCase | RegexOptions.Compiled);

        /// <summary>
        /// Splits the text into runs and hyperlinks, in order. Each hyperlink opens its target
        /// when clicked and, when a context menu is given, shows that menu with LinkPath set to
        /// the link. A null text gives an empty list.
        /// </summary>
        public List<Inline> AutoAttachHyperlink(TextBlock textBlock, string text, ContextMenu contextMenu)
        {
            var inlines = new List<Inline>();
            if (text == null)
            {
                return inlines;
            }

            int last = 0;
            foreach (Match m in linkRegex.Matches(text))
            {
                if (m.Index > last)
                {
                    inlines.Add(new Run(text.Substring(last, m.Index - last)));
                }
                inlines.Add(CreateHyperlink(m.Value, contextMenu));
                last = m.Index + m.Length;
            }
            if (last < text.Length)
            {
                inlines.Add(new Run(text.Substring(last)));
            }
            return inlines;
        }

        private Hyperlink CreateHyperlink(string link, ContextMenu contextMenu)
        {
            var hyperlink = new Hyperlink(new Run(link));
            hyperlink.Tag = link;
            hyperlink.Click += (sender, e) => OpenLink(link);
            if (contextMenu != null)
            {
                hyperlink.ContextMenu = contextMenu;
                hyperlink.ContextMenuOpening += (sender, e) =>
                {
                    contextMenu.SetValue(LinkPathProperty, link);
                };
            }
            return hyperlink;
        }

        private static void OpenLink(string link)
        {
            string target = link.Trim('"');
            if (target.StartsWith("www.", StringComparison.OrdinalIgnoreCase))
            {
                target = "http://" + target;
            }
            try
            {
                Process.Start(new ProcessStartInfo(target) { UseShellExecute = true });
            }
            catch (Exception)
            {
                // A target that cannot be opened is left as it is.
            }
        }
    }
}
