/*
 * Checks a text file's indentation and line breaks, yielding a match for each indent with a space
 * before its last tab once mixed indentation has been seen, each run of one special space
 * character, and each line break that is unusual or differs from the previous one. It then
 * classifies the file's indent style into Result and Remarks; non-text input only gets a fixed
 * Result.
 */
using System;
using System.Collections.Generic;
using TresGrep.src.result;

namespace TresGrep.src.grep {
	class LineInspect : Grep {
		internal override IEnumerable<GrepMatch.Match> Execute(GrepFile file, string text) {
			if (text == null || ! (file.CharCode is Hnx8.ReadJEnc.CharCode.Text)) {
				file.Result = "非テキストファイル";
				yield break;
			}
			GrepLines Lines = new GrepLines(text.Length);
			// Slot 0 counts tab-led indents; slot i from 1 to 9 counts space indents whose width
			// divides by i, so slot 1 counts all of them. Example: width 6 adds to slots 1, 2, 3
			// and 6.
			int[] indentAppearing = new int[10];
			int prevNewLineCharLen = 0;
			int len = text.Length;
			int pos = 0;
			while (pos < len) {
				LinePos linePos = this.Detect(text, ref pos, Lines);
				if (linePos.IndentEnd > linePos.Start) {
					if (text[linePos.Start] == TAB) {
						++indentAppearing[0];
					} else {
						int indentCount = linePos.IndentEnd - linePos.Start;
						for (int i = 1; i < 10; ++i) {
							if (indentCount % i == 0) {
								++indentAppearing[i];
							}
						}
					}
					// MixedIndent is set file-wide by Detect, so lines before the first mixed line
					// are not checked.
					if ((Lines.EolIndent & EolIndentEnum.MixedIndent) == EolIndentEnum.MixedIndent) {
						int spcPos = text.IndexOf(SPACE, linePos.Start, linePos.IndentEnd - linePos.Start);
						if (spcPos >= 0 && spcPos < text.LastIndexOf(TAB, linePos.IndentEnd - 1, linePos.IndentEnd - linePos.Start - 1)) {
							string lineText = linePos.LineText(text);
							yield return new GrepMatch.Match(linePos.Start, Lines.Total, 0, linePos.IndentEnd - linePos.Start, lineText) {
								Location = "行内インデント文字混在"
							};
						}
					}
				}
				for (int i = linePos.Start; i < linePos.End; ++i) {
					char ch = text[i];
					switch (ch) {
					case '\u00A0':
					case '\u1680': // 特殊スペース
					case '\u2000':
					case '\u2001':
					case '\u2002':
					case '\u2003':
					case '\u2004':
					case '\u2005':
					case '\u2006':
					case '\u2007':
					case '\u2008':
					case '\u2009':
					case '\u200A': // 細幅スペース
					case '\u200B':
					case '\u200C':
					case '\u200D':
					case '\u202F':
					case '\u205F':
					case '\u180E':
					case '\u2060':
					case '\uFEFF':
						int endPos = i + 1;
						while (endPos < linePos.End && text[endPos] == ch) {
							++endPos;
						}
						string lineText = linePos.LineText(text);
						yield return new GrepMatch.Match(i, Lines.Total, i - linePos.Start, endPos - i, lineText) {
							Location = $"特殊空白文字検出【{ (int)ch:X4}】"
						};
						// Skips the rest of the run so each run yields one match.
						i = endPos - 1;
						break;
					}
				}
				{
					// Break length is 2 for CRLF, 1 for other breaks and 0 on a last line without
					// one.
					int newLineCharLen = pos - linePos.End;
					if (newLineCharLen > 0) {
						// CR, LF and NUL are all at or below '\r', so any higher break character
						// is reported as improper.
						bool newLineImproper = text[linePos.End] > '\r';
						// A zero previous length, as on the first line, skips the comparison of
						// length and last break character.
						if (newLineImproper || prevNewLineCharLen > 0 && (prevNewLineCharLen != newLineCharLen || text[linePos.Start - 1] != text[pos - 1])) {
							string newLineCharName = $"【{(text[pos - 1] == '\r' ? "CR" : (text[pos - 1] == '\n' ? (text[linePos.End] == '\r' ? "CRLF" : "LF") : (text[pos - 1] == '\0' ? "NUL" : $"{(int)text[pos - 1]:X4}")))}】";
							string lineText = text.Substring(linePos.Start, pos - linePos.Start);
							yield return new GrepMatch.Match(linePos.End, Lines.Total, linePos.End - linePos.Start, newLineCharLen, lineText) {
								Location = $"{(newLineImproper ? "特殊改行文字検出" : "改行文字不一致")}{newLineCharName}"
							};
						}
					}
					prevNewLineCharLen = newLineCharLen;
				}
			}
			file.Lines = Lines;

			if ((Lines.EolIndent & EolIndentEnum.MixedIndent) == EolIndentEnum.MixedIndent) {
				file.Result = "SPACE/TAB混在インデント行あり";
			} else if (indentAppearing[0] > 0) {
				if (indentAppearing[1] == 0) {
					file.Result = "TABインデント";
				} else if (indentAppearing[0] > indentAppearing[1]) {
					file.Result = "TABインデント(SPACE行あり)";
					file.Remarks = $"TAB率 { 100 * indentAppearing[0] / (indentAppearing[0] + indentAppearing[1]) }%";
				} else {
					file.Result = "SPACEインデント(TAB行あり)";
					file.Remarks = $"SPACE率 { 100 * indentAppearing[1] / (indentAppearing[0] + indentAppearing[1]) }%";
				}
			} else if (indentAppearing[1] > 0) {
				file.Result = "SPACEインデント";
				// Multiples are pruned before a width is chosen: slot 6 is cleared when more
				// indents fit 4 than 3, and slots 8 and 4 are cleared by the two ratio tests
				// below.
				if (indentAppearing[3] < indentAppearing[4]) {
					indentAppearing[6] = 0;
				}
				if ((indentAppearing[1] - indentAppearing[4]) * 8 < indentAppearing[1] - indentAppearing[8]) {
					indentAppearing[8] = 0;
				}
				if ((indentAppearing[1] - indentAppearing[2]) * 8 < indentAppearing[1] - indentAppearing[4]) {
					indentAppearing[4] = 0;
				}
				// A later width above 75% overwrites an earlier one. Example: 10 lines all of
				// width 4 leave slots 2 and 4 at 100%, slot 8 cleared, so the result names 4
				// characters.
				for (int i = 2; i < 10; ++i) {
					int ratio = 100 * indentAppearing[i] / indentAppearing[1];
					if (ratio > 75) {
						file.Result = $"SPACEインデント({i}文字)";
						file.Remarks = $"SPACE{i}文字 {ratio}%";
					}
				}
			} else {
				file.Result = "インデントなし";
			}
		}
	}
}
