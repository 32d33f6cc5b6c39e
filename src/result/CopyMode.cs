/*
 * Defines the fixed set of clipboard copy formats for grep results. Each entry pairs a display
 * name with a factory that builds an ExportMode from a GrepResult and a DisplayMode. Execute runs
 * that factory over files or matches and passes the text through ExportMode.Substitute. It wraps
 * the text in a DataObject, adds the full file paths as FileDrop data when the entry asks for it,
 * and places the result on the clipboard. The static DoDragDrop overloads build the same kind of
 * data object and start a copy drag.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using TresGrep.src.common;

namespace TresGrep.src.result {

    internal class CopyMode : TypeSafeEnum {

        /// <summary>
        /// Only the last entry sets FileDrop, so only "full path" copies also carry the file list
        /// that Explorer-style targets can paste as files.
        /// </summary>
        public readonly static CopyMode[] Values =  {
      new CopyMode("Tab区切り形式(ヘッダ付)") {
        ExportMode = delegate(GrepResult r, DisplayMode mode) { return new ExportMode.TSV(r, mode, true); }
      },
      new CopyMode("Tab区切り形式(ヘッダ無)") {
        ExportMode = delegate(GrepResult r, DisplayMode mode) { return new ExportMode.TSV(r, mode, false); }
      },
      new CopyMode("UnixGrep風形式") {
        ExportMode = delegate(GrepResult r, DisplayMode mode) { return new ExportMode.Text(); }
      },
      new CopyMode("ファイル名(パスなし)") {
        ExportMode = delegate(GrepResult r, DisplayMode mode) { return new ExportMode.File(false); }
      },
      new CopyMode("ファイル・フルパス") {
        ExportMode = delegate(GrepResult r, DisplayMode mode) { return new ExportMode.File(true); },
        FileDrop = true
      }
    };

        /// <summary>
        /// Factory called on every Execute; the non-TSV entries build their exporter without
        /// looking at the GrepResult or DisplayMode they receive.
        /// </summary>
        private Func<GrepResult, DisplayMode, ExportMode> ExportMode;
        private bool FileDrop;

        private CopyMode(string name)
            : base(name) {
        }

        /// <summary>
        /// Dragging files always uses full paths as text and attaches the same files as FileDrop
        /// data.
        /// </summary>
        public static void DoDragDrop(Control c, GrepResult r, List<GrepFile> files) {
            ExportMode e = new ExportMode.File(true);
            c.DoDragDrop(SetDataObject(e.Execute(files), files), DragDropEffects.Copy);
        }
        /// <summary>
        /// Dragging matches exports TSV with a header; the FileDrop list comes from
        /// GrepMatch.Distinct over the matches.
        /// </summary>
        public static void DoDragDrop(Control c, GrepResult r, List<GrepMatch> matches) {
            ExportMode e = new ExportMode.TSV(r, true);
            c.DoDragDrop(SetDataObject(e.Execute(matches), GrepMatch.Distinct(matches)), DragDropEffects.Copy);
        }

        public void Execute(GrepResult r, List<GrepFile> files) {
            Execute(r, r.Cond.GrepMode.DisplayMode, files);
        }
        public void Execute(GrepResult r, DisplayMode mode, List<GrepFile> files) {
            // Inside this class the name ExportMode means the field, so the type's static
            // Substitute has to be reached through result.ExportMode.
            DataObject o = SetDataObject(result.ExportMode.Substitute(ExportMode(r, mode).Execute(files)), FileDrop ? files : null);
            SetDataObject(o);
        }
        public void Execute(GrepResult r, List<GrepMatch> matches) {
            Execute(r, r.Cond.GrepMode.DisplayMode, matches);
        }
        public void Execute(GrepResult r, DisplayMode mode, List<GrepMatch> matches) {
            DataObject o = SetDataObject(result.ExportMode.Substitute(ExportMode(r, mode).Execute(matches)), FileDrop ? GrepMatch.Distinct(matches) : null);
            SetDataObject(o);
        }
        /// <summary>
        /// Passing true asks the clipboard to keep the data after the application exits; any
        /// exception is shown in an error dialog instead of propagating.
        /// </summary>
        private void SetDataObject(DataObject data) {
            try {
                Clipboard.SetDataObject(data, true);
            } catch (Exception e) {
                MessageBox.Show("コピーできませんでした。" + "\n" + e.Message, "クリップボード操作エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// With null files the object holds only Unicode text; otherwise each file's FullName is
        /// also stored under DataFormats.FileDrop as a string array.
        /// </summary>
        private static DataObject SetDataObject(string text, List<GrepFile> files) {
            DataObject data = new DataObject(DataFormats.UnicodeText, text);
            if (files != null) {
                List<string> filenames = new List<string>();
                foreach (GrepFile file in files) {
                    filenames.Add(file.FileInfo.FullName);
                }
                data.SetData(DataFormats.FileDrop, filenames.ToArray());
            }
            return data;
        }
    }
}
