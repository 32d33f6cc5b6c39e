/*
 * Converts full-width ASCII, hiragana, katakana and assorted symbols to half-width or ASCII forms.
 * Called with regex true, it builds a pattern fragment instead. In that mode converted single
 * characters are escaped, and voiced kana become alternations that match the half-width,
 * full-width katakana and hiragana spellings. Most replacements come from the toHankakuDef table.
 * A second step joins a half-width kana with the sound mark after it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace TresGrep.src.common {
  internal static class ZenkakuUtil {
    /// <summary>
    /// An empty value means a space. A one-character value is a plain replacement. Longer values
    /// are regex alternations or classes, used only in regex mode. Keys are katakana, because
    /// ToHankaku shifts hiragana to katakana before the lookup.
    /// </summary>
    private static readonly Dictionary<Char, String> toHankakuDef = new Dictionary<Char, String>() {
      { '\u00A0', ""},
      { '¡', "!" },
      { '¤', @"\" },
      { '¥', @"\" },
      { '¦', "|" },
      { '\u00AD', "-" },
      { '¯', "~" },
      { '\u2002', ""},
      { '\u2003', ""},
      { '\u2009', ""},
      { '\u200B', ""},
      { '‐', "-" },
      { '‑', "-" },
      { '‒', "-" },
      { '–', "-" },
      { '—', "-" },
      { '―', "-" },
      { '‖', @"|" },
      { '‘', "'" },
      { '’', "'" },
      { '‚', "'" },
      { '‛', "'" },
      { '“', @"""" },
      { '”', @"""" },
      { '„', @"""" },
      { '‟', @"""" },
      { '−', "-" },
      { '₤', "£" },
      { '∥', @"|" },
      { '\uFEFF', ""},
      { '￠', "¢" },
      { '￡', "£" },
      { '￢', "¬" },
      { '￣', "~" },
      { '￤', "|" },
      { '￥', @"\" },
      { '￨', "|" },
      { '｟', "(" },
      { '｠', ")" },
      { '\u3000', ""},
      { '、', "､" },
      { '。', "｡" },
      { '〈', "<" },
      { '〉', ">" },
      { '《', "<" },
      { '》', ">" },
      { '「', "｢" },
      { '」', "｣" },
      { '『', "｢" },
      { '』', "｣" },
      { '【', "[" },
      { '】', "]" },
      { '〔', "[" },
      { '〕', "]" },
      { '〖', "[" },
      { '〗', "]" },
      { '〘', "[" },
      { '〙', "]" },
      { '〚', "[" },
      { '〛', "]" },
      { '〜', "~" },
      { '〝', @"""" },
      { '〞', @"""" },
      { '〟', @"""" },
      { '〰', "~" },
      { '゙', "ﾞ" },
      { '゚', "ﾟ" },
      { '゛', "ﾞ" },
      { '゜', "ﾟ" },
      { 'ァ', "ｧ" },
      { 'ア', "ｱ" },
      { 'ィ', "ｨ" },
      { 'イ', "ｲ" },
      { 'ゥ', "ｩ" },
      { 'ウ', "ｳ" },
      { 'ェ', "ｪ" },
      { 'エ', "ｴ" },
      { 'ォ', "ｫ" },
      { 'オ', "ｵ" },
      { 'カ', "ｶ" },
      { 'ガ', "(ｶﾞ|ガ|が)" },
      { 'キ', "ｷ" },
      { 'ギ', "(ｷﾞ|ギ|ぎ)" },
      { 'ク', "ｸ" },
      { 'グ', "(ｸﾞ|グ|ぐ)" },
      { 'ケ', "ｹ" },
      { 'ゲ', "(ｹﾞ|ゲ|げ)" },
      { 'コ', "ｺ" },
      { 'ゴ', "(ｺﾞ|ゴ|ご)" },
      { 'サ', "ｻ" },
      { 'ザ', "(ｻﾞ|ザ|ざ)" },
      { 'シ', "ｼ" },
      { 'ジ', "(ｼﾞ|ジ|じ)" },
      { 'ス', "ｽ" },
      { 'ズ', "(ｽﾞ|ズ|ず)" },
      { 'セ', "ｾ" },
      { 'ゼ', "(ｾﾞ|ゼ|ぜ)" },
      { 'ソ', "ｿ" },
      { 'ゾ', "(ｿﾞ|ゾ|ぞ)" },
      { 'タ', "ﾀ" },
      { 'ダ', "(ﾀﾞ|ダ|だ)" },
      { 'チ', "ﾁ" },
      { 'ヂ', "(ﾁﾞ|ヂ|ぢ)" },
      { 'ッ', "ｯ" },
      { 'ツ', "ﾂ" },
      { 'ヅ', "(ﾂﾞ|ヅ|づ)" },
      { 'テ', "ﾃ" },
      { 'デ', "(ﾃﾞ|デ|で)" },
      { 'ト', "ﾄ" },
      { 'ド', "(ﾄﾞ|ド|ど)" },
      { 'ナ', "ﾅ" },
      { 'ニ', "ﾆ" },
      { 'ヌ', "ﾇ" },
      { 'ネ', "ﾈ" },
      { 'ノ', "ﾉ" },
      { 'ハ', "ﾊ" },
      { 'バ', "(ﾊﾞ|バ|ば)" },
      { 'パ', "(ﾊﾟ|パ|ぱ)" },
      { 'ヒ', "ﾋ" },
      { 'ビ', "(ﾋﾞ|ビ|び)" },
      { 'ピ', "(ﾋﾟ|ピ|ぴ)" },
      { 'フ', "ﾌ" },
      { 'ブ', "(ﾌﾞ|ブ|ぶ)" },
      { 'プ', "(ﾌﾟ|プ|ぷ)" },
      { 'ヘ', "ﾍ" },
      { 'ベ', "(ﾍﾞ|ベ|べ)" },
      { 'ペ', "(ﾍﾟ|ペ|ぺ)" },
      { 'ホ', "ﾎ" },
      { 'ボ', "(ﾎﾞ|ボ|ぼ)" },
      { 'ポ', "(ﾎﾟ|ポ|ぽ)" },
      { 'マ', "ﾏ" },
      { 'ミ', "ﾐ" },
      { 'ム', "ﾑ" },
      { 'メ', "ﾒ" },
      { 'モ', "ﾓ" },
      { 'ャ', "ｬ" },
      { 'ヤ', "ﾔ" },
      { 'ュ', "ｭ" },
      { 'ユ', "ﾕ" },
      { 'ョ', "ｮ" },
      { 'ヨ', "ﾖ" },
      { 'ラ', "ﾗ" },
      { 'リ', "ﾘ" },
      { 'ル', "ﾙ" },
      { 'レ', "ﾚ" },
      { 'ロ', "ﾛ" },
      { 'ヮ', "ﾜ" },
      { 'ワ', "ﾜ" },
      { 'ヰ', "ｲ" },
      { 'ヱ', "ｴ" },
      { 'ヲ', "ｦ" },
      { 'ン', "ﾝ" },
      { 'ヴ', "(ｳﾞ|ヴ|ゔ)" },
      { 'ヵ', "[ｶヵゕ]" },
      { 'ヶ', "[ｹヶゖ]" },
      { 'ヷ', "(ﾜﾞ|ヷ)" },
      { 'ヸ', "(ｲﾞ|ヸ)" },
      { 'ヹ', "(ｴﾞ|ヹ)" },
      { 'ヺ', "(ｦﾞ|ヺ)" },
      { '・', "･" },
      { 'ー', "-" },
      { 'ｰ', "-" },
      { 'ㇰ', "ｸ" },
      { 'ㇱ', "ｼ" },
      { 'ㇲ', "ｽ" },
      { 'ㇳ', "ﾄ" },
      { 'ㇴ', "ﾇ" },
      { 'ㇵ', "ﾊ" },
      { 'ㇶ', "ﾋ" },
      { 'ㇷ', "ﾌ" },
      { 'ㇸ', "ﾍ" },
      { 'ㇹ', "ﾎ" },
      { 'ㇺ', "ﾑ" },
      { 'ㇻ', "ﾗ" },
      { 'ㇼ', "ﾘ" },
      { 'ㇽ', "ﾙ" },
      { 'ㇾ', "ﾚ" },
      { 'ㇿ', "ﾛ" },
    };

    #region

    /// <summary>
    /// Null or empty input gives an empty string.
    /// </summary>
    internal static String ToHankaku(String text, bool regex) {
      if (string.IsNullOrEmpty(text)) {
        return String.Empty;
      }
      var sb = new StringBuilder();
      for (int i = 0; i < text.Length; i++) {
        var ch = text[i];
        // ASCII passes through. In regex mode a backslash carries the next character with it
        // unconverted, so escapes such as \d stay intact.
        if (ch <= '\x007f') {
          sb.Append(ch);
          if (ch == '\\' && regex) {
            if (i + 1 < text.Length) {
              i++;
              sb.Append(text[i]);
            }
          }
        } else if ('！' <= ch && ch <= '～') {
          // Full-width ASCII sits at a fixed offset from ASCII. For example, 'Ａ' U+FF21 - U+FF01 +
          // U+0021 = U+0041, which is 'A'.
          var zen = (char)(ch - '！' + '!');
          if (regex) {
            // Escaping makes a converted symbol such as '（' match literally instead of opening a
            // group.
            sb.Append(Regex.Escape(zen.ToString()));
          } else {
            sb.Append(zen);
          }
        } else {
          // Hiragana U+3041..U+3096 is moved up by U+0060 onto katakana, so 'か' becomes 'カ' and
          // one set of keys serves both scripts.
          if ('ぁ' <= ch && ch <= 'ゖ') {
            ch = (char)(ch + 'ァ' - 'ぁ');
          }
          String hankaku;
          if (toHankakuDef.TryGetValue(ch, out hankaku)) {
            if (hankaku.Length == 0) {
              // Each listed space, zero-width character and the BOM becomes one ordinary space.
              sb.Append(' ');
            } else if (hankaku.Length == 1) {
              sb.Append(regex ? Regex.Escape(hankaku) : hankaku);
              // A null value marks a lone half-width character that may join a following sound
              // mark. A failed lookup also leaves hankaku null.
              hankaku = null;
            } else if (regex) {
              sb.Append(hankaku);
            } else {
              // Outside regex mode a voiced kana is kept as a full-width katakana character, so
              // hiragana comes out as katakana.
              sb.Append(ch);
            }
          } else {
            sb.Append(ch);
          }
          // Only in regex mode: if the last character appended is a half-width kana and the next
          // input is a voiced or semi-voiced mark, the pair is replaced by the voiced kana's
          // pattern. Example: "か゛" first gives 'ｶ'. Then '゛' maps to 'ﾞ', and the lookup of 'ガ'
          // yields "(ｶﾞ|ガ|が)". That pattern replaces 'ｶ', and the mark is consumed.
          if (hankaku == null && regex) {
            var pre = sb[sb.Length - 1];
            if ('ｦ' <= pre && pre <= 'ﾜ' && i + 1 < text.Length) {
              ch = text[i + 1];
              String tmp;
              if (toHankakuDef.TryGetValue(ch, out tmp) && !string.IsNullOrEmpty(tmp)) {
                ch = tmp[0];
              }
              // A kana with no voiced form falls to '\0', which is not a key. TryGetValue then
              // leaves hankaku null, and nothing is replaced.
              if (ch == 'ﾞ') {
                // 濁点
                toHankakuDef.TryGetValue(
                  pre == 'ﾎ' ? 'ボ' :
                  pre == 'ﾍ' ? 'ベ' :
                  pre == 'ﾌ' ? 'ブ' :
                  pre == 'ﾋ' ? 'ビ' :
                  pre == 'ﾊ' ? 'バ' :
                  pre == 'ﾄ' ? 'ド' :
                  pre == 'ﾃ' ? 'デ' :
                  pre == 'ﾂ' ? 'ヅ' :
                  pre == 'ﾁ' ? 'ヂ' :
                  pre == 'ﾀ' ? 'ダ' :
                  pre == 'ｿ' ? 'ゾ' :
                  pre == 'ｾ' ? 'ゼ' :
                  pre == 'ｽ' ? 'ズ' :
                  pre == 'ｼ' ? 'ジ' :
                  pre == 'ｻ' ? 'ザ' :
                  pre == 'ｺ' ? 'ゴ' :
                  pre == 'ｹ' ? 'ゲ' :
                  pre == 'ｸ' ? 'グ' :
                  pre == 'ｷ' ? 'ギ' :
                  pre == 'ｶ' ? 'ガ' :
                  pre == 'ﾜ' ? 'ヷ' :
                  pre == 'ｳ' ? 'ヴ' :
                  pre == 'ｴ' ? 'ヹ' :
                  pre == 'ｲ' ? 'ヸ' :
                  pre == 'ｦ' ? 'ヺ' : '\0', out hankaku);
              } else if (ch == 'ﾟ') {
                // 半濁点
                toHankakuDef.TryGetValue(
                  pre == 'ﾎ' ? 'ポ' :
                  pre == 'ﾍ' ? 'ペ' :
                  pre == 'ﾌ' ? 'プ' :
                  pre == 'ﾋ' ? 'ピ' :
                  pre == 'ﾊ' ? 'パ' : '\0', out hankaku);
              }
              if (hankaku != null) {
                sb.Remove(sb.Length - 1, 1);
                sb.Append(hankaku);
                // Skips the mark, since it is now part of the pattern.
                i++;
              }
            }
          }
        }
      }
      return sb.ToString();
    }

    #endregion
  }
}
