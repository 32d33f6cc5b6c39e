/*
 * Builds and drives the HTML preview inside a WinForms WebBrowser. Init installs a PreviewHtmlUtil
 * as the page's window.external and writes a skeleton page, whose script and CSS come from
 * Settings, with an empty body. Create and Append produce body markup: an image view, or numbered
 * text lines with match anchors. Show puts that markup into the body and scrolls to an anchor. The
 * anchor ids idxN and the j('N') click handler link markup, script and OnClick, which parses N and
 * passes it to the callback given to Init. Init must succeed on an existing Document before Show
 * has any script to call.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Reflection;
using System.Text;
using TresGrep.src.common;

namespace TresGrep.src.viewer {

    /// <summary>JavaScriptの内部データ操作ユーティリティ</summary>
    [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
    [ComVisible(true)]
    public class PreviewHtmlUtil {

        /// <summary>
        /// A highlighted range in the text given to Create, with Index and Length counted in chars.
        /// CssClass becomes the anchor's class, styled by the match and repl rules in Init. Create
        /// takes matches in list order and opens one only at or after its current position.
        /// </summary>
        public class Match {
            public int Index;
            public int Length;
            public string CssClass;
        }

        /// <summary>クリック時にクリックされた行番号を返すコールバックメソッド</summary>
        Action<int> CallBack;

        /// <summary>
        /// Instances are created only by Init.
        /// </summary>
        private PreviewHtmlUtil() {
        }

        /// <summary>クリック時にクリックされた行番号を返す</summary>
        public void OnClick(string value) {
            int idx;
            // Reached from the page's j(s) through window.external; a non-numeric value, or no
            // callback set, is ignored.
            if (CallBack != null && int.TryParse(value, out idx)) {
                CallBack(idx);
            }
        }

        internal static HtmlDocument Init(WebBrowser w, Action<int> callback) {
            // Without a loaded document nothing is installed and null is returned.
            if (w.Document == null) {
                return null;
            }
            // Reuses an already installed object, so calling Init again only replaces the
            // callback.
            PreviewHtmlUtil h = w.ObjectForScripting as PreviewHtmlUtil;
            if (h == null) {
                h = new PreviewHtmlUtil();
                w.ObjectForScripting = h;
            }
            h.CallBack = callback;

            StringBuilder sb = new StringBuilder()
              .AppendLine(@"<!DOCTYPE HTML PUBLIC ""-//W3C//DTD HTML 4.01//EN"" ""http://www.w3.org/TR/html4/strict.dtd"">")
              .AppendLine(@"<html><head>")
              .AppendLine(@"<meta http-equiv=""Content-Type"" content=""text/html; charset=UTF-8"" >")
              .AppendLine(@"<meta http-equiv=""X-UA-Compatible"" content=""IE=IE7"" >")
              .AppendLine(@"<title>TresGrep</title>");
            // f(s, enable) finds element 'idx'+s and scrolls it to sit margin pixels below the
            // top, where margin is the smaller of half the spare viewport height and
            // PreviewScrollMargin. With a viewport of 600, an element 20 high and a setting of
            // 100, that is min(290, 100) = 100. f also moves the 'sel' class from the previous
            // line's LI to the one containing the element, and takes focus only when enable is
            // true. j cancels the link's default action and calls OnClick.
            sb.AppendLine(@"<script type=""text/javascript"">")
              .AppendLine(@" var line=null;")
              .Append(@" function f(s,enable){")
              .Append(@"  var t=document.getElementById('idx'+s);")
              .Append(@"  if(t!=null) {")
              .Append(@"   if(enable){document.body.focus();}")
              .Append(@"   var margin=Math.min(")
              .Append(@"     (document.documentElement.clientHeight-t.offsetHeight)/2,")
              .Append(@"     (" + Properties.Settings.Default.PreviewScrollMargin + @")")
              .Append(@"   );")
              .Append(@"   window.scrollTo(0,t.offsetTop+document.getElementById('text').offsetTop-margin);")
              .Append(@"   if(enable){t.focus();}")
              .Append(@"   if(line!=null){line.className='';}")
              .Append(@"   line=t;")
              .Append(@"   while((line=line.parentNode)!=null){")
              .Append(@"    if(line.tagName=='LI'){line.className='sel';break;}")
              .Append(@"   }")
              .Append(@"   if(enable){t.focus();}")
              .Append(@"  }")
              .AppendLine(@" }")
              .AppendLine(@" function j(s){window.event.returnValue=false;window.external.OnClick(s);return false;}")
              .AppendLine(@"</script>");
            sb.AppendLine(@"<style type=""text/css"">")
              .Append(@"body {")
              .Append(@" padding:0px;")
              .Append(@" margin:0px;")
              .Append(Font(Properties.Settings.Default.PreviewFont))
              .AppendLine(@"}")
              .Append(@"div#head {")
              .Append(@" padding:1px;")
              .Append(@" margin:0px;")
              .AppendLine(@"}")
              .Append(@"div#text {")
              .Append(@" overflow-x:hidden !important;")
              .AppendLine(@"}")
              .Append(@"div.img {")
              .Append(@" padding:2px;")
              .AppendLine(@"}")
              .Append(@"div.img span {")
              .Append(@" padding:2px;")
              .AppendFormat(@" border:1px {0} solid;", ColorTranslator.ToHtml(SystemColors.ControlDark))
              .AppendFormat(@" background-color:{0};", ColorTranslator.ToHtml(Properties.Settings.Default.BackColor_Preview))
              .AppendLine(@"}")
              .Append(@"ol {")
              .Append(@" /zoom:1;")
              .Append(@" padding:0px 0px 0px 4.6em;")
              .Append(@" margin:0px 0px 0px 0px;")
              .AppendFormat(@" border-bottom:1px {0} solid;", ColorTranslator.ToHtml(SystemColors.ControlDark))
              .AppendFormat(@" background-color:{0};", ColorTranslator.ToHtml(SystemColors.Control))
              .AppendLine(@"}")
              .Append(@"ol li { ")
              .Append(@" padding:0px 0px 0px 3px;")
              .Append(@" margin:0px 0px 0px 0px;")
              .AppendFormat(@" border-left:1px {0} solid;", ColorTranslator.ToHtml(SystemColors.WindowFrame))
              .Append(@" border-bottom:1px transparent solid;")
              .Append(@" display:list-item;")
              .AppendFormat(@" background-color:{0};", ColorTranslator.ToHtml(Properties.Settings.Default.BackColor_Preview))
              .Append(@" word-break:break-all;")
              .Append(@" vertical-align: bottom;")
              .AppendFormat(@" color:{0};", ColorTranslator.ToHtml(Properties.Settings.Default.ForeColor_Preview))
              .Append(Font(Properties.Settings.Default.PreviewFont))
              .AppendLine(@"}")
              .Append(@"small {")
              .AppendFormat(@" color:{0};", ColorTranslator.ToHtml(Properties.Settings.Default.ForeColor_TabEOL))
              .AppendLine(@"}")
              .Append(@"pre {")
              .Append(@" display:inline-block;")
              .Append(@" /display:inline;")
              .Append(@" /zoom:1;")
              .Append(@" overflow:hidden;")
              .AppendFormat(@" width:{0}em;", (0.5 * Properties.Settings.Default.TabIndent).ToString())
              .Append(@" height:0.0em;")
              .Append(@" vertical-align:middle;")
              .Append(@" border-top:0.6em solid transparent;")
              .Append(@" border-bottom:0em solid transparent;")
              .AppendFormat(@" border-left:3px double {0};", ColorTranslator.ToHtml(Properties.Settings.Default.ForeColor_TabEOL))
              .Append(@" margin-right:-3px;")
              .Append(@" white-space:pre;")
              .Append(@" text-decoration:none;")
              .AppendLine(@"}");
            // pre.iN is used by Create for a tab starting N columns past a tab stop; it is
            // narrowed to the remaining columns. With TabIndent 4: pre is 2em, i1 1.5em, i2 1em,
            // i3 0.5em.
            for (int i = 1; i < Properties.Settings.Default.TabIndent; i++) {
                sb.Append(@"pre.i" + i + "{")
                  .AppendFormat(@" width:{0}em;", (0.5 * (Properties.Settings.Default.TabIndent - i)).ToString())
                  .AppendLine(@"}");
            }
            // R*3 + G*6 + B ranges from 0 to 2550; above 1280 the background counts as light.
            Color bg = Properties.Settings.Default.BackColor_Preview;
            // On a light background the underline colour is the select-line colour scaled by 3
            // minus 512, clamped at 0, giving a darker tone. Otherwise it is a third of it plus
            // 170, giving a lighter tone within 170 to 255. For example, a select colour of (200,
            // 220, 255) on white gives (88, 148, 253).
            Color bm = (bg.R * 3 + bg.G * 6 + bg.B) > 1280 ?
              Color.FromArgb(
                Math.Max(0, Properties.Settings.Default.BackColor_PreviewSelectLine.R * 3 - 512),
                Math.Max(0, Properties.Settings.Default.BackColor_PreviewSelectLine.G * 3 - 512),
                Math.Max(0, Properties.Settings.Default.BackColor_PreviewSelectLine.B * 3 - 512)) :
              Color.FromArgb(Properties.Settings.Default.BackColor_PreviewSelectLine.R / 3 + 170,
                Properties.Settings.Default.BackColor_PreviewSelectLine.G / 3 + 170,
                Properties.Settings.Default.BackColor_PreviewSelectLine.B / 3 + 170);
            sb.Append(@"li.sel {")
              .AppendFormat(@" background-color:{0};", ColorTranslator.ToHtml(Properties.Settings.Default.BackColor_PreviewSelectLine));
            // The underline is only written when PreviewMatchUnderline is on.
            if (Properties.Settings.Default.PreviewMatchUnderline) {
                sb.AppendFormat(@" border-bottom:1px solid {0};", ColorTranslator.ToHtml(bm));
            }
            sb.AppendLine(@"}");
            // Normal matches and replacements are bold only for Checked; the active rule below
            // makes any state other than Unchecked bold while active.
            sb.Append(@"a.match {")
              .AppendFormat(@" color:{0};", ColorTranslator.ToHtml(Properties.Settings.Default.ForeColor_Preview))
              .AppendFormat(@" background-color:{0};", ColorTranslator.ToHtml(Properties.Settings.Default.BackColor_PreviewMatch))
              .Append(Font(Properties.Settings.Default.PreviewFont))
              .AppendFormat(@" font-weight:{0};",
                Enum<CheckState>.TryParse(Properties.Settings.Default.PreviewMatchBold) == CheckState.Checked ? "bold" : "normal")
              .AppendLine(@"}")
              .Append(@"a.repl {")
              .AppendFormat(@" color:{0};", ColorTranslator.ToHtml(Properties.Settings.Default.ForeColor_PreviewRepl))
              .AppendFormat(@" background-color:{0};", ColorTranslator.ToHtml(Properties.Settings.Default.BackColor_PreviewMatch))
              .Append(Font(Properties.Settings.Default.PreviewFont))
              .AppendFormat(@" font-weight:{0};",
                Enum<CheckState>.TryParse(Properties.Settings.Default.PreviewMatchBold) == CheckState.Checked ? "bold" : "normal")
              .AppendLine(@"}")
              .Append(@"a:active{")
              .AppendFormat(@" background-color:{0} !important;", ColorTranslator.ToHtml(Properties.Settings.Default.BackColor_PreviewActive))
              .AppendLine(@"}")
              .Append(@"a.match:active, a.repl:active{")
              .AppendFormat(@" font-weight:{0};",
                Enum<CheckState>.TryParse(Properties.Settings.Default.PreviewMatchBold) != CheckState.Unchecked ? "bold" : "normal")
              .AppendLine(@"}")
              .Append(@"a:hover{")
              .AppendFormat(@" color:{0};", ColorTranslator.ToHtml(Properties.Settings.Default.ForeColor_Hover))
              .AppendLine(@"}")
              .Append(@".empty{")
              .Append(@" display:inline-block;")
              .Append(@" width:3px;")
              .AppendLine(@"}")
              .Append(@"strong{")
              .Append(@" position:fixed;")
              .Append(@" right:0px;")
              .Append(@" margin:0px 1px;")
              .AppendFormat(@" background-color:{0};", ColorTranslator.ToHtml(Properties.Settings.Default.BackColor_Warn))
              .AppendFormat(@" border:solid 2px {0};", ColorTranslator.ToHtml(Properties.Settings.Default.BackColor_Preview))
              .AppendLine(@"}");
            // The noscript text shows only when scripting is disabled, since the preview depends
            // on f and j.
            sb.AppendLine(@"</style>")
              .AppendLine(@"</head><body>")
              .Append(@"<noscript>")
              .Append(@"<strong>※IEのJavaScript設定が無効になっているため、プレビュー欄は動作しません。</strong><br />")
              .Append(@"<br />")
              .Append(@"プレビュー欄を有効にするためには、「インターネットオプション」などからインターネットのプロパティ画面を起動し、<br />")
              .Append(@"「セキュリティ」タブでインターネットゾーンの「レベルのカスタマイズ」ボタンをクリックし、表示された<br />")
              .Append(@"セキュリティ設定ダイアログの[スクリプト]-[アクティブ スクリプト]を「有効」に設定変更してください。")
              .AppendLine(@"</noscript>")
              .AppendLine(@"</body></html>");

            // Replaces the current document with the skeleton. close is then invoked late-bound on
            // the underlying DOM document to end the write stream.
            HtmlDocument doc = w.Document.OpenNew(false);
            doc.Write(sb.ToString());
            doc.DomDocument.GetType().InvokeMember("close",
              BindingFlags.InvokeMethod, null, doc.DomDocument, null);
            return doc;
        }

        /// <summary>
        /// Builds a CSS font shorthand with a メイリオ fallback plus text-decoration. A 10pt bold
        /// Consolas gives " font: normal  bold 10pt 'Consolas','メイリオ'; text-decoration:none;". A
        /// null font adds nothing, leaving browser defaults.
        /// </summary>
        private static string Font(Font font) {
            if (font == null) {
                return "";
            }
            StringBuilder sb = new StringBuilder(@" font:");
            sb.Append(font.Italic ? @" italic " : @" normal ");
            sb.Append(font.Bold ? @" bold " : @" normal ");
            sb.Append(font.SizeInPoints + @"pt '");
            sb.Append(font.FontFamily.Name);
            sb.Append(@"','メイリオ';");
            sb.Append(@" text-decoration:");
            if (font.Underline || font.Strikeout) {
                if (font.Underline) {
                    sb.Append(@"underline ");
                }
                if (font.Strikeout) {
                    sb.Append(@"line-through ");
                }
            } else {
                sb.Append(@"none");
            }
            sb.Append(@";");
            return sb.ToString();
        }

        /// <summary>
        /// The "Loading..." placeholder is replaced on image load by "width x height". The src
        /// carries the current time to the second as a query, so calls made in different seconds
        /// use different URLs.
        /// </summary>
        internal static void Create(StringBuilder sb, FileInfo f) {
            sb.AppendLine(@"<div id=""imageinfo"">Loading...</div>");
            sb.Append(@"<div class=""img""><span onmouseover=""this.style.backgroundColor='" + ColorTranslator.ToHtml(Properties.Settings.Default.BackColor_Grayout) + @"';"" onmouseout=""this.style.backgroundColor='';"">");
            sb.Append(@"<img src=""" + WebUtility.HtmlEncode(f.FullName) + @"?" + DateTime.Now.ToString("yyyyMMddHHmmss") + @""" onload=""document.getElementById('imageinfo').innerHTML='&nbsp;'+this.width+' x '+this.height+'&nbsp;';"" />");
            sb.AppendLine(@"</span></div>");
        }

        /// <summary>
        /// Renders text as an ordered list with one li per line. It walks the text char by char,
        /// tracking the visual column in length for tab stops. start holds the Index of the next
        /// pending match and end the exclusive end of the open one, with Int32.MaxValue meaning
        /// none. Match anchors get id idx{mi}, mi being the match's list index, so Show and f can
        /// scroll to them. A match spanning line breaks is closed before each &lt;/li&gt; and
        /// reopened without an id in the next li.
        /// </summary>
        internal static void Create(StringBuilder sb, string text, int startLine, IList<Match> matches, string tooltip) {
            sb.Append(@"<div id=""text"" class=""text""><ol");
            if (startLine > 1) {
                // Numbering trick: for startLine 10 the list starts at 9 with an invisible first
                // item, so the first real line shows 10.
                sb.Append(@" start=""").Append(startLine - 1).AppendLine(@""">"
                  + @"<li style=""list-style-type:none""></li");
            }
            sb.Append(@"><li>");
            int cnt = 0;
            char c = '\0';
            int t = Properties.Settings.Default.TabIndent;
            bool extract = Properties.Settings.Default.PreviewTabExtractSpace;
            int length = 0;
            int mi = 0;

            int start = Int32.MaxValue;
            int end = Int32.MaxValue;
            if (matches != null) {
                // cnt is 0 here, so this only skips matches with a negative Index.
                for (; mi < matches.Count && cnt > matches[mi].Index; ) {
                    mi++;
                }
                if (mi < matches.Count) {
                    start = matches[mi].Index;
                }
            }
            for (; cnt < text.Length; ) {
                c = text[cnt];
                // A CRLF pair is consumed as one step by moving cnt onto the LF. If the open match
                // ended exactly at that LF, i.e. it covered only the CR, it is closed with a [CR]
                // marker. The LF is then shown as [LF], either outside any anchor or, when the
                // next match starts on it, inside the new anchor via c = '\n'.
                if (c == '\r' && cnt + 1 < text.Length && text[cnt + 1] == '\n') {
                    cnt++;
                    if (end == cnt) {
                        sb.Append(@"<small>［CR］</small></a>");
                        mi++;
                        start = mi < matches.Count ? matches[mi].Index : int.MaxValue;
                        end = Int32.MaxValue;
                        if (start == cnt) {
                            c = '\n';
                        } else {
                            sb.Append(@"<small>［LF］</small>");
                        }
                    } else if (start == cnt) {
                        sb.Append(@"<small>［CR］</small>");
                        c = '\n';
                    }
                }
                // start can be below cnt when the match began on the CR of a CRLF that has just
                // been skipped.
                if (start <= cnt) {
                    sb.AppendFormat(@"<a id=""idx{0}"" href=""javascript:"" onclick=""return j('{0}');""", mi);
                    if (tooltip != null) {
                        sb.AppendFormat(@" title=""{0}""", tooltip);
                    }
                    sb.AppendFormat(@" class=""{0}"">", matches[mi].CssClass);
                    // A zero-length match becomes an empty anchor with a 3px span so it can still
                    // be seen and clicked. If the next match starts at the same position, the loop
                    // repeats without consuming a char so each gets its own anchor.
                    if (matches[mi].Length <= 0) {
                        sb.Append(@"<span class=""empty""></span></a>");
                        mi++;
                        start = mi < matches.Count ? matches[mi].Index : int.MaxValue;
                        end = Int32.MaxValue;
                        if (start == cnt) {
                            continue;
                        }
                    } else {
                        // end is exclusive: Index 5 with Length 3 covers 5 to 7 and closes once
                        // cnt reaches 8.
                        end = start + matches[mi].Length;
                        start = Int32.MaxValue;
                    }
                    // A match that opens on a character LinebreakUtil.IsMatch accepts gets a small
                    // visible marker inside the anchor: [CRLF], [CR], [LF], [NUL], or the
                    // character code as four hex digits.
                    if (LinebreakUtil.IsMatch(c) && end < int.MaxValue) {
                        sb.Append(@"<small>");
                        if (c == '\r') {
                            if (text[cnt] == '\n') {
                                if (end == cnt) {
                                    sb.Append(@"［CR］</small></a>");
                                    mi++;
                                    start = mi < matches.Count ? matches[mi].Index : int.MaxValue;
                                    end = Int32.MaxValue;
                                    if (start == cnt) {
                                        continue;
                                    }
                                    sb.Append(@"<small>［LF］</small>");
                                } else {
                                    sb.Append(@"［CRLF］");
                                }
                            } else {
                                sb.Append(@"［CR］");
                            }
                        } else if (c == '\n') {
                            sb.Append(@"［LF］");
                        } else if (c == '\0') {
                            sb.Append(@"［NUL］");
                        } else {
                            sb.Append(@"［" + ((int)c).ToString("X4") + "］");
                        }
                        sb.Append(@"</small>");
                    }
                }
                // cnt moves past c before output, so the end check below compares against the
                // exclusive end.
                cnt++;
                switch (c) {
                    // The first space after a non-space, when not at line start, stays a plain
                    // space. Leading spaces and runs become &nbsp; so HTML does not collapse them:
                    // "a  b" gives "a &nbsp;b".
                    case ' ':
                        if (length > 0 && cnt >= 2 && text[cnt - 2] != ' ') {
                            sb.Append(' ');
                        } else {
                            sb.Append(@"&nbsp;");
                        }
                        length++;
                        break;
                    case '\t':
                        // ti is the column within the current tab stop. With t = 4 and length 6,
                        // ti = 2, so pre.i2 spans the 2 remaining columns and length becomes 8. A
                        // TabIndent of 0 gives plain pre and no column advance.
                        int ti = t == 0 ? 0 : length % t;
                        if (ti == 0) {
                            sb.Append(@"<pre>");
                        } else {
                            sb.Append(@"<pre class=""i" + ti + @""">");
                        }
                        // With PreviewTabExtractSpace the pre holds t - ti spaces; otherwise it
                        // holds a literal tab.
                        if (extract) {
                            sb.Append(' ', t - ti);
                        } else {
                            sb.Append("\t");
                        }
                        if (cnt < text.Length && LinebreakUtil.IsMatch(text[cnt])) {
                            sb.AppendLine();
                        }
                        sb.Append(@"</pre>");
                        length += t - ti;
                        break;
                    case '&':
                        sb.Append(@"&amp;");
                        length++;
                        break;
                    case '<':
                        sb.Append(@"&lt;");
                        length++;
                        break;
                    case '>':
                        sb.Append(@"&gt;");
                        length++;
                        break;
                    default:
                        // A line break closes any open anchor, with an empty span if the line had
                        // no visible columns, ends the li and opens a new one. It reopens the same
                        // match's anchor, without the id, then resets the column count.
                        if (LinebreakUtil.IsMatch(c)) {
                            if (end != int.MaxValue) {
                                if (length == 0) {
                                    sb.Append(@"<span class=""empty""></span>");
                                }
                                sb.Append(@"</a>");
                            }
                            sb.AppendLine(@"</li>");
                            sb.Append(@"<li>");
                            if (end != int.MaxValue) {
                                sb.AppendFormat(@"<a href=""javascript:"" onclick=""return j('{0}');""", mi);
                                if (tooltip != null) {
                                    sb.AppendFormat(@" title=""{0}""", tooltip);
                                }
                                sb.AppendFormat(@" class=""{0}"">", matches[mi].CssClass);
                            }
                            length = 0;
                        } else {
                            // Full-width characters count as two columns for tab-stop placement.
                            sb.Append(c);
                            length++;
                            if (TextUtil.IsFullWidth(c)) {
                                length++;
                            }
                        }
                        break;
                }
                if (end <= cnt) {//このmatchの検索は終了している
                    // An empty span keeps a match with no visible columns on this line clickable.
                    if (length == 0) {
                        sb.Append(@"<span class=""empty""></span>");
                    }
                    sb.Append(@"</a>");
                    mi++;
                    start = mi < matches.Count ? matches[mi].Index : int.MaxValue;
                    end = Int32.MaxValue;
                }
            }
            // Closes the last line; the trailing invisible item adds a blank row below the text.
            sb.AppendLine("</li>");
            sb.AppendLine(@"<li style=""list-style-type:none""><br></li></ol>");
            sb.AppendLine(@"</div>");
        }

        /// <summary>表示内容にリンクの要素を追加する</summary>
        internal static void Append(StringBuilder sb, int index, string cssClass, string html, string tooltip) {
            // Uses the same idx{index} id and j('index') call as Create's anchors, so Show and
            // OnClick work with this index too. html is appended as markup.
            sb.AppendFormat(@"<a id=""idx{0}"" href=""javascript:"" onclick=""return j('{0}');""", index);
            if (tooltip != null) {
                sb.AppendFormat(@" title=""{0}""", tooltip);
            }
            sb.AppendFormat(@" class=""{0}"">", cssClass);
            sb.Append(html);
            sb.Append(@"</a>");
        }

        internal static void Show(WebBrowser w, string body, int? idx) {
            // Finds the control that really has focus by following ActiveControl down nested
            // containers, but only when this form is the active form.
            Form f = w.FindForm();
            Control c = (f == Form.ActiveForm) ? f.ActiveControl : null;
            while (c != null && !c.Focused) {
                c = (c is ContainerControl) ? ((ContainerControl)c).ActiveControl : null;
            }
            if (c is TextBox || c is ComboBox) {//フォーカスを持つと、スクロールバーが見えなくなってしまうため
                c = null;
            }
            // The focused control is remembered, and the browser is allowed to take focus only
            // when such a control exists. If the browser then ends up focused, focus goes back to
            // that control.
            Show(w, body, idx, c != null);
            if (c != null && c != w && w.Focused) {
                c.Focus();
            }
        }

        internal static void Show(WebBrowser w, string body, int? idx, bool focus) {
            // Does nothing until the document exists.
            if (w.Document == null) {
                return;
            }
            // A null body keeps the current content and only scrolls.
            if (body != null) {
                w.Document.Body.InnerHtml = body;
            }
            // idx 3 with focus on a visible browser evals "f('3',true);". With no valid idx, new
            // content resets the selected line and scrolls to the top.
            if (idx != null && idx >= 0) {
                w.Document.InvokeScript("eval", new string[] { @"f('" + idx + @"'," + ((focus && w.Visible) ? "true" : "false") + ");" });
            } else if (body != null) {
                w.Document.InvokeScript("eval", new string[] { @"line=null;window.scrollTo(0,0);" });
            }
        }
    }
}
