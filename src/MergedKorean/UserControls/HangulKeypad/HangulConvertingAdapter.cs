/*
 * Turns keypad presses into Hangul text by keeping every character typed so far in one string
 * buffer and rebuilding the output from scratch on each press. GetCurrentString first edits the
 * buffer according to the key name and keyboard layout: it appends, deletes, or swaps the last one
 * or two jamo following that layout's multi-tap and combining rules. It then feeds the whole
 * buffer, character by character, into a fresh HangulStateMachine and returns that machine's
 * string with NUL characters removed. The buffer and the last result are the only state carried
 * between calls. Branches are tested in order, and a key that matches none is appended as typed.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Markup;
using System.IO.IsolatedStorage;
using System.Windows.Threading;
using KoreanText.HangulKeypad;

#endregion

namespace MergedKorean.UserControls.HangulKeypad
{
    /// <summary>
    /// Holds the raw input buffer between key presses and rebuilds composed text from it. Callers
    /// pass one key name per call and read the returned string. Callers can also read or replace
    /// the public buffer directly.
    /// </summary>
    public class HangulConvertingAdapter
    {
        /// <summary>
        /// Public so callers can inspect the machine after a call. It is replaced at the start of
        /// every GetCurrentString call, so it only ever reflects the buffer as replayed in the most
        /// recent call.
        /// </summary>
        public HangulStateMachine sm;

        /// <summary>
        /// Last composed text. It is kept across calls because the delete and § branches skip the
        /// rebuild when the buffer is empty, and in that case this earlier value is returned again.
        /// </summary>
        string resultText = string.Empty;
        /// <summary>
        /// The source of truth for what has been typed: raw jamo, spaces, newlines and NUL markers,
        /// one char per entry. Every branch edits only the tail of this string before it is
        /// replayed into the machine.
        /// </summary>
        public string seperatedStringSet = string.Empty;

        /// <summary>
        /// The machine created here is discarded on the first GetCurrentString call, which builds
        /// its own. So this instance matters only to code that reads sm before any key press.
        /// </summary>
        public HangulConvertingAdapter()
        {
            sm = new HangulStateMachine();
        }

        /// <summary>
        /// text is a key name ("enter", "delete", "space", the marker keys "§" and "¤") or a
        /// literal character. keyboardName selects which layout's rules apply. The method returns
        /// the whole composed text for the buffer, not just the change. Layout-specific branches
        /// test keyboardName, so a key under a non-matching layout falls through to the final
        /// append.
        /// </summary>
        public string GetCurrentString(string text, KeyboardName keyboardName)
        {
            // A fresh machine on every call means composition never depends on earlier machine
            // state. The entire buffer is replayed instead, which is what lets tail edits such as
            // delete or jamo swaps change already-composed syllables.
            sm = new HangulStateMachine();
            // Key names are compared before literal characters. Any other text, including
            // multi-character strings, reaches the final else and is appended verbatim.
            if (text == "enter")
            {
                seperatedStringSet += "\n";
                // The same replay pattern repeats in every branch: each char of the buffer, as its
                // UTF-16 code unit, is pushed into the new machine in order, and then the
                // machine's string is read.
                for (int index = 0; index < seperatedStringSet.Length; index++)
                {
                    sm.Add(Convert.ToUInt16(seperatedStringSet[index]));
                }
                resultText = sm.GetCurrentString();
            }
            else if (text == "delete")
            {
                // On an empty buffer nothing is removed or replayed, and resultText keeps whatever
                // the previous call produced.
                if (seperatedStringSet.Length > 0)
                {
                    // A buffer that ends in U+0000 after another char loses two chars. Any other
                    // ending loses one.
                    if (seperatedStringSet[seperatedStringSet.Length - 1] == 0 && seperatedStringSet.Length > 1)
                    {
                        // Trace after a space: buffer "ㄱ\0 " loses only the space on the first
                        // delete, leaving "ㄱ\0". The second delete sees the trailing NUL and drops
                        // both it and ㄱ, leaving "". A buffer that is just "\0" fails the length
                        // guard and loses the single char.
                        seperatedStringSet = seperatedStringSet.Remove(seperatedStringSet.Length - 2, 2);
                    }
                    else
                    {
                        seperatedStringSet = seperatedStringSet.Remove(seperatedStringSet.Length - 1, 1);
                    }
                    // The shortened buffer is replayed in full, so the output reflects the input
                    // minus its last entry without the machine having to undo anything.
                    for (int index = 0; index < seperatedStringSet.Length; index++)
                    {
                        sm.Add(Convert.ToUInt16(seperatedStringSet[index]));
                    }
                    resultText = sm.GetCurrentString();
                }
            }
            else if (text == "space")
            {
                // A NUL is pushed ahead of the space. It sits in the buffer as a marker that the
                // delete branch checks for, and the final Replace strips any NUL from the returned
                // text.
                seperatedStringSet += "\0 ";
                for (int index = 0; index < seperatedStringSet.Length; index++)
                {
                    sm.Add(Convert.ToUInt16(seperatedStringSet[index]));
                }
                resultText = sm.GetCurrentString();
            }
            else if (text == "§" && keyboardName == KeyboardName.KOR_EASYHANGUL)
            {
                // As with delete, an empty buffer skips the rebuild and returns the previous
                // resultText. The § key itself is never added to the buffer; it only rewrites the
                // last jamo.
                if (seperatedStringSet.Length > 0)
                {
                    // Each press moves the last jamo one step along a cycle: ㄱ↔ㅋ, ㄴ→ㄷ→ㅌ→ㄴ,
                    // ㅁ→ㅂ→ㅍ→ㅁ, ㅅ→ㅈ→ㅊ→ㅅ, ㅇ↔ㅎ, ㅏ↔ㅑ, ㅓ↔ㅕ, ㅗ↔ㅛ, ㅜ↔ㅠ. Because this is one else-if chain
                    // on the original last char, only one step happens per press. For example, ㄴ
                    // followed by three § presses gives ㄷ, then ㅌ, then ㄴ again. A last char
                    // outside these pairs leaves the buffer unchanged.
                    if (seperatedStringSet[seperatedStringSet.Length - 1] == 12593) //ㄱ
                    {
                        seperatedStringSet = seperatedStringSet.Remove(seperatedStringSet.Length - 1, 1);
                        seperatedStringSet += 'ㅋ';
                    }
                    else if (seperatedStringSet[seperatedStringSet.Length - 1] == 12596) //ㄴ
                    {
                        seperatedStringSet = seperatedStringSet.Remove(seperatedStringSet.Length - 1, 1);
                        seperatedStringSet += 'ㄷ';
                    }
                    else if (seperatedStringSet[seperatedStringSet.Length - 1] == 12599) //ㄷ
                    {
                        seperatedStringSet = seperatedStringSet.Remove(seperatedStringSet.Length - 1, 1);
                        seperatedStringSet += 'ㅌ';
                    }
                    else if (seperatedStringSet[seperatedStringSet.Length - 1] == 12609) //ㅁ
                    {
                        seperatedStringSet = seperatedStringSet.Remove(seperatedStringSet.Length - 1, 1);
                        seperatedStringSet += 'ㅂ';
                    }
                    else if (seperatedStringSet[seperatedStringSet.Length - 1] == 12610) //ㅂ
                    {
                        seperatedStringSet = seperatedStringSet.Remove(seperatedStringSet.Length - 1, 1);
                        seperatedStringSet += 'ㅍ';
                    }
                    else if (seperatedStringSet[seperatedStringSet.Length - 1] == 12613) //ㅅ
                    {
                        seperatedStringSet = seperatedStringSet.Remove(seperatedStringSet.Length - 1, 1);
                        seperatedStringSet += 'ㅈ';
                    }
                    else if (seperatedStringSet[seperatedStringSet.Length - 1] == 12616) //ㅈ
                    {
                        seperatedStringSet = seperatedStringSet.Remove(seperatedStringSet.Length - 1, 1);
                        seperatedStringSet += 'ㅊ';
                    }
                    else if (seperatedStringSet[seperatedStringSet.Length - 1] == 12615) //ㅇ
                    {
                        seperatedStringSet = seperatedStringSet.Remove(seperatedStringSet.Length - 1, 1);
                        seperatedStringSet += 'ㅎ';
                    }
                    else if (seperatedStringSet[seperatedStringSet.Length - 1] == 12623) //ㅏ
                    {
                        seperatedStringSet = seperatedStringSet.Remove(seperatedStringSet.Length - 1, 1);
                        seperatedStringSet += 'ㅑ';
                    }
                    else if (seperatedStringSet[seperatedStringSet.Length - 1] == 12627) //ㅓ
                    {
                        seperatedStringSet = seperatedStringSet.Remove(seperatedStringSet.Length - 1, 1);
                        seperatedStringSet += 'ㅕ';
                    }
                    else if (seperatedStringSet[seperatedStringSet.Length - 1] == 12631) //ㅗ
                    {
                        seperatedStringSet = seperatedStringSet.Remove(seperatedStringSet.Length - 1, 1);
                        seperatedStringSet += 'ㅛ';
                    }
                    else if (seperatedStringSet[seperatedStringSet.Length - 1] == 12636) //ㅜ
                    {
                        seperatedStringSet = seperatedStringSet.Remove(seperatedStringSet.Length - 1, 1);
                        seperatedStringSet += 'ㅠ';
                    }
                    else if (seperatedStringSet[seperatedStringSet.Length - 1] == 12619) //ㅋ
                    {
                        seperatedStringSet = seperatedStringSet.Remove(seperatedStringSet.Length - 1, 1);
                        seperatedStringSet += 'ㄱ';
                    }
                    else if (seperatedStringSet[seperatedStringSet.Length - 1] == 12620) //ㅌ
                    {
                        seperatedStringSet = seperatedStringSet.Remove(seperatedStringSet.Length - 1, 1);
                        seperatedStringSet += 'ㄴ';
                    }
                    else if (seperatedStringSet[seperatedStringSet.Length - 1] == 12621) //ㅍ
                    {
                        seperatedStringSet = seperatedStringSet.Remove(seperatedStringSet.Length - 1, 1);
                        seperatedStringSet += 'ㅁ';
                    }
                    else if (seperatedStringSet[seperatedStringSet.Length - 1] == 12618) //ㅊ
                    {
                        seperatedStringSet = seperatedStringSet.Remove(seperatedStringSet.Length - 1, 1);
                        seperatedStringSet += 'ㅅ';
                    }
                    else if (seperatedStringSet[seperatedStringSet.Length - 1] == 12622) //ㅎ
                    {
                        seperatedStringSet = seperatedStringSet.Remove(seperatedStringSet.Length - 1, 1);
                        seperatedStringSet += 'ㅇ';
                    }
                    else if (seperatedStringSet[seperatedStringSet.Length - 1] == 12625) //ㅑ
                    {
                        seperatedStringSet = seperatedStringSet.Remove(seperatedStringSet.Length - 1, 1);
                        seperatedStringSet += 'ㅏ';
                    }
                    else if (seperatedStringSet[seperatedStringSet.Length - 1] == 12629) //ㅕ
                    {
                        seperatedStringSet = seperatedStringSet.Remove(seperatedStringSet.Length - 1, 1);
                        seperatedStringSet += 'ㅓ';
                    }
                    else if (seperatedStringSet[seperatedStringSet.Length - 1] == 12635) //ㅛ
                    {
                        seperatedStringSet = seperatedStringSet.Remove(seperatedStringSet.Length - 1, 1);
                        seperatedStringSet += 'ㅗ';
                    }
                    else if (seperatedStringSet[seperatedStringSet.Length - 1] == 12640) //ㅠ
                    {
                        seperatedStringSet = seperatedStringSet.Remove(seperatedStringSet.Length - 1, 1);
                        seperatedStringSet += 'ㅜ';
                    }
                    // The replay sits inside the length check, so it runs only for a non-empty
                    // buffer. The buffer is replayed even when no swap matched, which reproduces
                    // the same text.
                    for (int index = 0; index < seperatedStringSet.Length; index++)
                    {
                        sm.Add(Convert.ToUInt16(seperatedStringSet[index]));
                    }
                    resultText = sm.GetCurrentString();
                }
            }
            else if (text == "¤" && keyboardName == KeyboardName.KOR_EASYHANGUL)
            {
                // The ¤ key is never stored. It only toggles the last plain consonant with its
                // doubled form.
                if (seperatedStringSet.Length > 0)
                {
                    // Two-state toggles: ㄱ↔ㄲ, ㄷ↔ㄸ, ㅂ↔ㅃ, ㅅ↔ㅆ, ㅈ↔ㅉ. Pressing ¤ twice restores the
                    // original jamo. Any other last char, including vowels, is left as is.
                    if (seperatedStringSet[seperatedStringSet.Length - 1] == 12593) //ㄱ
                    {
                        seperatedStringSet = seperatedStringSet.Remove(seperatedStringSet.Length - 1, 1);
                        seperatedStringSet += 'ㄲ';
                    }
                    else if (seperatedStringSet[seperatedStringSet.Length - 1] == 12599) //ㄷ
                    {
                        seperatedStringSet = seperatedStringSet.Remove(seperatedStringSet.Length - 1, 1);
                        seperatedStringSet += 'ㄸ';
                    }
                    else if (seperatedStringSet[seperatedStringSet.Length - 1] == 12610) //ㅂ
                    {
                        seperatedStringSet = seperatedStringSet.Remove(seperatedStringSet.Length - 1, 1);
                        seperatedStringSet += 'ㅃ';
                    }
                    else if (seperatedStringSet[seperatedStringSet.Length - 1] == 12613) //ㅅ
                    {
                        seperatedStringSet = seperatedStringSet.Remove(seperatedStringSet.Length - 1, 1);
                        seperatedStringSet += 'ㅆ';
                    }
                    else if (seperatedStringSet[seperatedStringSet.Length - 1] == 12616) //ㅈ
                    {
                        seperatedStringSet = seperatedStringSet.Remove(seperatedStringSet.Length - 1, 1);
                        seperatedStringSet += 'ㅉ';
                    }
                    else if (seperatedStringSet[seperatedStringSet.Length - 1] == 12594) //ㄲ
                    {
                        seperatedStringSet = seperatedStringSet.Remove(seperatedStringSet.Length - 1, 1);
                        seperatedStringSet += 'ㄱ';
                    }
                    else if (seperatedStringSet[seperatedStringSet.Length - 1] == 12600) //ㄸ
                    {
                        seperatedStringSet = seperatedStringSet.Remove(seperatedStringSet.Length - 1, 1);
                        seperatedStringSet += 'ㄷ';
                    }
                    else if (seperatedStringSet[seperatedStringSet.Length - 1] == 12611) //ㅃ
                    {
                        seperatedStringSet = seperatedStringSet.Remove(seperatedStringSet.Length - 1, 1);
                        seperatedStringSet += 'ㅂ';
                    }
                    else if (seperatedStringSet[seperatedStringSet.Length - 1] == 12614) //ㅆ
                    {
                        seperatedStringSet = seperatedStringSet.Remove(seperatedStringSet.Length - 1, 1);
                        seperatedStringSet += 'ㅅ';
                    }
                    else if (seperatedStringSet[seperatedStringSet.Length - 1] == 12617) //ㅉ
                    {
                        seperatedStringSet = seperatedStringSet.Remove(seperatedStringSet.Length - 1, 1);
                        seperatedStringSet += 'ㅈ';
                    }
                }
                // Unlike the § branch, the replay here is outside the length check. An empty
                // buffer is therefore replayed into the fresh machine and resultText is
                // overwritten with what that empty machine returns, rather than being kept.
                for (int index = 0; index < seperatedStringSet.Length; index++)
                {
                    sm.Add(Convert.ToUInt16(seperatedStringSet[index]));
                }
                resultText = sm.GetCurrentString();
            }
            else if (text == "ㅏ" && keyboardName == KeyboardName.KOR_EASYHANGUL) // ㅏ -> ㅓ, ㅜ -> ㅝ
            {
                // A last ㅏ becomes ㅓ, and a last ㅜ becomes ㅝ. When the last jamo is already ㅝ, the
                // press is ignored and only the replay runs. There is no cycle back: ㅏ, ㅏ, ㅏ gives
                // "ㅓㅏ", because the third press sees ㅓ and appends.
                if (seperatedStringSet.Length > 0 && seperatedStringSet[seperatedStringSet.Length - 1] == 12623)
                {
                    seperatedStringSet = seperatedStringSet.Remove(seperatedStringSet.Length - 1, 1);
                    seperatedStringSet += 'ㅓ';
                }
                else if (seperatedStringSet.Length > 0 && seperatedStringSet[seperatedStringSet.Length - 1] == 12636)
                {
                    seperatedStringSet = seperatedStringSet.Remove(seperatedStringSet.Length - 1, 1);
                    seperatedStringSet += 'ㅝ';
                }
                else if (seperatedStringSet.Length > 0 && seperatedStringSet[seperatedStringSet.Length - 1] == 12637)
                {
                    //NA                                                                                             
                }
                else
                {
                    // Reached for an empty buffer or any last char other than ㅏ, ㅜ or ㅝ. This is
                    // how the ㅗ followed by ㅏ pair arises, which a later ㅣ press fuses into ㅙ.
                    seperatedStringSet += 'ㅏ';
                }
                for (int index = 0; index < seperatedStringSet.Length; index++)
                {
                    sm.Add(Convert.ToUInt16(seperatedStringSet[index]));
                }
                resultText = sm.GetCurrentString();
            }
            else if (text == "ㅗ" && keyboardName == KeyboardName.KOR_EASYHANGUL) // ㅗ -> ㅜ
            {
                // Only a last ㅗ is swapped, giving ㅜ. A second press on ㅜ appends a new ㅗ rather
                // than cycling.
                if (seperatedStringSet.Length > 0 && seperatedStringSet[seperatedStringSet.Length - 1] == 12631)
                {
                    seperatedStringSet = seperatedStringSet.Remove(seperatedStringSet.Length - 1, 1);
                    seperatedStringSet += 'ㅜ';
                }
                else
                {
                    seperatedStringSet += 'ㅗ';
                }
                for (int index = 0; index < seperatedStringSet.Length; index++)
                {
                    sm.Add(Convert.ToUInt16(seperatedStringSet[index]));
                }
                resultText = sm.GetCurrentString();
            }
            else if (text == "ㅣ" && seperatedStringSet.Length > 1 && seperatedStringSet[seperatedStringSet.Length - 2] == 12631 && seperatedStringSet[seperatedStringSet.Length - 1] == 12623 && keyboardName == KeyboardName.KOR_EASYHANGUL)
            {
                // This two-jamo check must come before the single ㅏ→ㅐ case below; otherwise "ㅗㅏ"
                // plus ㅣ would become "ㅗㅐ". Trace: ㅗ then ㅏ leaves "ㅗㅏ", and ㅣ removes both chars
                // and appends one ㅙ.
                seperatedStringSet = seperatedStringSet.Remove(seperatedStringSet.Length - 2, 2);
                seperatedStringSet += 'ㅙ';
                for (int index = 0; index < seperatedStringSet.Length; index++)
                {
                    sm.Add(Convert.ToUInt16(seperatedStringSet[index]));
                }
                resultText = sm.GetCurrentString();
            }
            else if (text == "ㅣ" && seperatedStringSet.Length > 1 && seperatedStringSet[seperatedStringSet.Length - 2] == 12636 && seperatedStringSet[seperatedStringSet.Length - 1] == 12627 && keyboardName == KeyboardName.KOR_EASYHANGUL)
            {
                // Same two-for-one replacement as above, for a ㅜ followed by ㅓ at the end of the
                // buffer, producing a single ㅞ. It is also placed before the single ㅓ→ㅔ case.
                seperatedStringSet = seperatedStringSet.Remove(seperatedStringSet.Length - 2, 2);
                seperatedStringSet += 'ㅞ';
                for (int index = 0; index < seperatedStringSet.Length; index++)
                {
                    sm.Add(Convert.ToUInt16(seperatedStringSet[index]));
                }
                resultText = sm.GetCurrentString();
            }
            else if (text == "ㅣ" && seperatedStringSet.Length > 0 && seperatedStringSet[seperatedStringSet.Length - 1] == 12637 && keyboardName == KeyboardName.KOR_EASYHANGUL)
            {
                // Handles ㅝ built by this layout's ㅏ key (ㅜ then ㅏ). One more ㅣ turns it into ㅞ.
                seperatedStringSet = seperatedStringSet.Remove(seperatedStringSet.Length - 1, 1);
                seperatedStringSet += 'ㅞ';
                for (int index = 0; index < seperatedStringSet.Length; index++)
                {
                    sm.Add(Convert.ToUInt16(seperatedStringSet[index]));
                }
                resultText = sm.GetCurrentString();
            }
            else if (text == "ㅣ" && seperatedStringSet.Length > 0 && seperatedStringSet[seperatedStringSet.Length - 1] == 12623 && keyboardName == KeyboardName.KOR_EASYHANGUL) //ㅏ -> ㅐ
            {
                // Single-vowel ㅣ combinations for this layout are tried only after the two-jamo
                // ones. If none of these four match, an easy-layout ㅣ skips the Chunjiin branches,
                // which require the other keyboard name, and is appended by the final else.
                seperatedStringSet = seperatedStringSet.Remove(seperatedStringSet.Length - 1, 1);
                seperatedStringSet += 'ㅐ';
                for (int index = 0; index < seperatedStringSet.Length; index++)
                {
                    sm.Add(Convert.ToUInt16(seperatedStringSet[index]));
                }
                resultText = sm.GetCurrentString();
            }
            else if (text == "ㅣ" && seperatedStringSet.Length > 0 && seperatedStringSet[seperatedStringSet.Length - 1] == 12627 && keyboardName == KeyboardName.KOR_EASYHANGUL) //ㅓ -> ㅔ
            {
                // The last ㅓ is replaced by ㅔ rather than being followed by a separate ㅣ.
                seperatedStringSet = seperatedStringSet.Remove(seperatedStringSet.Length - 1, 1);
                seperatedStringSet += 'ㅔ';
                for (int index = 0; index < seperatedStringSet.Length; index++)
                {
                    sm.Add(Convert.ToUInt16(seperatedStringSet[index]));
                }
                resultText = sm.GetCurrentString();
            }
            else if (text == "ㅣ" && seperatedStringSet.Length > 0 && seperatedStringSet[seperatedStringSet.Length - 1] == 12625 && keyboardName == KeyboardName.KOR_EASYHANGUL) //ㅑ -> ㅒ
            {
                // The last ㅑ is replaced by ㅒ.
                seperatedStringSet = seperatedStringSet.Remove(seperatedStringSet.Length - 1, 1);
                seperatedStringSet += 'ㅒ';
                for (int index = 0; index < seperatedStringSet.Length; index++)
                {
                    sm.Add(Convert.ToUInt16(seperatedStringSet[index]));
                }
                resultText = sm.GetCurrentString();
            }
            else if (text == "ㅣ" && seperatedStringSet.Length > 0 && seperatedStringSet[seperatedStringSet.Length - 1] == 12629 && keyboardName == KeyboardName.KOR_EASYHANGUL) //ㅕ -> ㅖ
            {
                // Last of the easy-layout ㅣ rules. Any other last char reaches the default append.
                seperatedStringSet = seperatedStringSet.Remove(seperatedStringSet.Length - 1, 1);
                seperatedStringSet += 'ㅖ';
                for (int index = 0; index < seperatedStringSet.Length; index++)
                {
                    sm.Add(Convert.ToUInt16(seperatedStringSet[index]));
                }
                resultText = sm.GetCurrentString();
            }
            else if (text == "ㆍ" && keyboardName == KeyboardName.KOR_CHUNJIIN)
            {
                // Chunjiin branches first handle the empty buffer by appending the key, so every
                // later check can safely read the last char.
                if (seperatedStringSet.Length == 0)
                {
                    seperatedStringSet += 'ㆍ';
                }
                else if (seperatedStringSet.Length > 0)
                {
                    // The dot key cycles and combines: ㆍ→fullwidth colon (65306, standing for two
                    // dots)→ㆍ, ㅣ→ㅏ→ㅑ, ㅡ→ㅜ→ㅠ, and ㅚ→ㅘ. Example: ㅣ, ㆍ, ㆍ gives ㅏ and then ㅑ.
                    // Pressing ㆍ three times from empty gives ㆍ, then the colon, then ㆍ again.
                    if (seperatedStringSet[seperatedStringSet.Length - 1] == 12685)                 //ㆍㆍ->:
                    {
                        seperatedStringSet = seperatedStringSet.Remove(seperatedStringSet.Length - 1, 1);
                        // The fullwidth colon stays in the buffer as a two-dot marker that the ㅣ
                        // and ㅡ keys consume. If it is never consumed it is replayed into the
                        // machine like any other char.
                        seperatedStringSet += '：';
                    }
                    else if (seperatedStringSet[seperatedStringSet.Length - 1] == 65306)           //:ㆍ->ㆍ
                    {
                        seperatedStringSet = seperatedStringSet.Remove(seperatedStringSet.Length - 1, 1);
                        seperatedStringSet += 'ㆍ';
                    }
                    else if (seperatedStringSet[seperatedStringSet.Length - 1] == 12643)            //ㅣㆍ->ㅏ
                    {
                        seperatedStringSet = seperatedStringSet.Remove(seperatedStringSet.Length - 1, 1);
                        seperatedStringSet += 'ㅏ';
                    }
                    else if (seperatedStringSet[seperatedStringSet.Length - 1] == 12623)            //ㅏㆍ-> ㅑ 
                    {
                        seperatedStringSet = seperatedStringSet.Remove(seperatedStringSet.Length - 1, 1);
                        seperatedStringSet += 'ㅑ';
                    }
                    else if (seperatedStringSet[seperatedStringSet.Length - 1] == 12641)            //ㅡㆍ-> ㅜ 
                    {
                        seperatedStringSet = seperatedStringSet.Remove(seperatedStringSet.Length - 1, 1);
                        seperatedStringSet += 'ㅜ';
                    }
                    else if (seperatedStringSet[seperatedStringSet.Length - 1] == 12636)            //ㅜㆍ-> ㅠ
                    {
                        seperatedStringSet = seperatedStringSet.Remove(seperatedStringSet.Length - 1, 1);
                        seperatedStringSet += 'ㅠ';
                    }
                    else if (seperatedStringSet[seperatedStringSet.Length - 1] == 12634)            //ㅚㆍ-> ㅘ
                    {
                        seperatedStringSet = seperatedStringSet.Remove(seperatedStringSet.Length - 1, 1);
                        // ㅚ is produced by ㅗ plus ㅣ, so ㅗ, ㅣ, ㆍ yields ㅘ.
                        seperatedStringSet += 'ㅘ';
                    }

                    else
                        seperatedStringSet += "ㆍ";
                }
                for (int index = 0; index < seperatedStringSet.Length; index++)
                {
                    sm.Add(Convert.ToUInt16(seperatedStringSet[index]));
                }
                resultText = sm.GetCurrentString();
            }
            else if (text == "ㅣ" && keyboardName == KeyboardName.KOR_CHUNJIIN) //쌍모음
            {
                // The Chunjiin ㅣ key merges with the last char as a stroke: ㆍ→ㅓ, colon→ㅕ, ㅏ→ㅐ,
                // ㅑ→ㅒ, ㅓ→ㅔ, ㅕ→ㅖ, ㅡ→ㅢ, ㅗ→ㅚ, ㅘ→ㅙ, ㅜ→ㅟ, ㅠ→ㅝ, ㅝ→ㅞ. Anything else appends a plain ㅣ.
                if (seperatedStringSet.Length == 0)
                {
                    seperatedStringSet += 'ㅣ';
                }
                else if (seperatedStringSet[seperatedStringSet.Length - 1] == 12685) //ㆍㅣ - > 'ㅓ'
                {
                    // A dot followed by a vertical stroke becomes ㅓ, and a later ㅣ then makes ㅔ
                    // through the ㅓ rule below.
                    seperatedStringSet = seperatedStringSet.Remove(seperatedStringSet.Length - 1, 1);
                    seperatedStringSet += 'ㅓ';
                }
                else if (seperatedStringSet[seperatedStringSet.Length - 1] == 65306)  //::ㅣ - > 'ㅕ'
                {
                    // The two-dot marker with ㅣ becomes ㅕ. This is the only way ㅕ is produced on
                    // this layout.
                    seperatedStringSet = seperatedStringSet.Remove(seperatedStringSet.Length - 1, 1);
                    seperatedStringSet += 'ㅕ';
                }
                else if (seperatedStringSet[seperatedStringSet.Length - 1] == 12623)   //ㅏㅣ - > 'ㅐ'
                {
                    seperatedStringSet = seperatedStringSet.Remove(seperatedStringSet.Length - 1, 1);
                    seperatedStringSet += 'ㅐ';
                }
                else if (seperatedStringSet[seperatedStringSet.Length - 1] == 12625)   //ㅑㅣ - > 'ㅒ'
                {
                    seperatedStringSet = seperatedStringSet.Remove(seperatedStringSet.Length - 1, 1);
                    seperatedStringSet += 'ㅒ';
                }
                else if (seperatedStringSet[seperatedStringSet.Length - 1] == 12627)   //ㅓㅣ - > 'ㅔ'
                {
                    seperatedStringSet = seperatedStringSet.Remove(seperatedStringSet.Length - 1, 1);
                    seperatedStringSet += 'ㅔ';
                }
                else if (seperatedStringSet[seperatedStringSet.Length - 1] == 12629)   //ㅕㅣ - > 'ㅖ'
                {
                    seperatedStringSet = seperatedStringSet.Remove(seperatedStringSet.Length - 1, 1);
                    seperatedStringSet += 'ㅖ';
                }
                else if (seperatedStringSet[seperatedStringSet.Length - 1] == 12641)   //ㅡㅣ - > 'ㅢ'
                {
                    seperatedStringSet = seperatedStringSet.Remove(seperatedStringSet.Length - 1, 1);
                    seperatedStringSet += 'ㅢ';
                }
                else if (seperatedStringSet[seperatedStringSet.Length - 1] == 12631)   //ㅗㅣ - > 'ㅚ'
                {
                    seperatedStringSet = seperatedStringSet.Remove(seperatedStringSet.Length - 1, 1);
                    seperatedStringSet += 'ㅚ';
                }
                else if (seperatedStringSet[seperatedStringSet.Length - 1] == 12632)   //ㅘㅣ - > 'ㅙ'
                {
                    // Chains with the dot rules: ㅗ, ㅣ gives ㅚ, then ㆍ gives ㅘ, then ㅣ gives ㅙ.
                    seperatedStringSet = seperatedStringSet.Remove(seperatedStringSet.Length - 1, 1);
                    seperatedStringSet += 'ㅙ';
                }
                else if (seperatedStringSet[seperatedStringSet.Length - 1] == 12636)   //ㅜㅣ - > 'ㅟ'
                {
                    seperatedStringSet = seperatedStringSet.Remove(seperatedStringSet.Length - 1, 1);
                    seperatedStringSet += 'ㅟ';
                }
                else if (seperatedStringSet[seperatedStringSet.Length - 1] == 12640)   //ㅠㅣ - > 'ㅝ'
                {
                    // ㅠ is built as ㅡ, ㆍ, ㆍ (ㅜ then ㅠ), so a following ㅣ gives ㅝ, and one more ㅣ
                    // gives ㅞ.
                    seperatedStringSet = seperatedStringSet.Remove(seperatedStringSet.Length - 1, 1);
                    seperatedStringSet += 'ㅝ';
                }
                else if (seperatedStringSet[seperatedStringSet.Length - 1] == 12637)   //ㅝㅣ - > 'ㅞ'
                {
                    seperatedStringSet = seperatedStringSet.Remove(seperatedStringSet.Length - 1, 1);
                    seperatedStringSet += 'ㅞ';
                }
                else
                {
                    // Reached for consonants, spaces and vowels without a ㅣ combination. The last
                    // char is never altered here.
                    seperatedStringSet += 'ㅣ';
                }
                for (int index = 0; index < seperatedStringSet.Length; index++)
                {
                    sm.Add(Convert.ToUInt16(seperatedStringSet[index]));
                }
                resultText = sm.GetCurrentString();
            }

            else if (text == "ㅡ" && keyboardName == KeyboardName.KOR_CHUNJIIN) //쌍모음
            {
                // Dot before ㅡ gives ㅗ, and two dots before ㅡ give ㅛ. Otherwise ㅡ is appended,
                // where the dot key can later turn it into ㅜ.
                if (seperatedStringSet.Length == 0)
                {
                    seperatedStringSet += 'ㅡ';
                }
                else if (seperatedStringSet[seperatedStringSet.Length - 1] == 12685)   //ㆍㅡ - > 'ㅗ'
                {
                    seperatedStringSet = seperatedStringSet.Remove(seperatedStringSet.Length - 1, 1);
                    seperatedStringSet += 'ㅗ';
                }
                else if (seperatedStringSet[seperatedStringSet.Length - 1] == 65306)   //::ㅡ - > 'ㅛ'
                {
                    seperatedStringSet = seperatedStringSet.Remove(seperatedStringSet.Length - 1, 1);
                    seperatedStringSet += 'ㅛ';
                }
                else
                {
                    seperatedStringSet += 'ㅡ';
                }
                for (int index = 0; index < seperatedStringSet.Length; index++)
                {
                    sm.Add(Convert.ToUInt16(seperatedStringSet[index]));
                }
                resultText = sm.GetCurrentString();
            }
            else if (text == "ㄱ" && keyboardName == KeyboardName.KOR_CHUNJIIN) //쌍자음
            {
                // Multi-tap cycle of the form ㄱ→ㅋ→ㄲ. A fourth press sees ㄲ, which is not matched,
                // and appends a new ㄱ, so ㄱ×4 gives "ㄲㄱ". The check looks only at the last char,
                // so two intended separate ㄱ in a row merge unless something else, such as a
                // space, comes between them.
                if (seperatedStringSet.Length == 0)
                {
                    seperatedStringSet += 'ㄱ';
                }
                else if (seperatedStringSet[seperatedStringSet.Length - 1] == 12593)  //ㄱ - > 'ㅋ'
                {
                    seperatedStringSet = seperatedStringSet.Remove(seperatedStringSet.Length - 1, 1);
                    seperatedStringSet += 'ㅋ';
                }
                else if (seperatedStringSet[seperatedStringSet.Length - 1] == 12619)   //ㅋ - > 'ㄲ'
                {
                    seperatedStringSet = seperatedStringSet.Remove(seperatedStringSet.Length - 1, 1);
                    seperatedStringSet += 'ㄲ';
                }
                else
                {
                    // Any last char other than ㄱ or ㅋ, including ㄲ, gets a fresh ㄱ appended.
                    seperatedStringSet += 'ㄱ';
                }
                for (int index = 0; index < seperatedStringSet.Length; index++)
                {
                    sm.Add(Convert.ToUInt16(seperatedStringSet[index]));
                }
                resultText = sm.GetCurrentString();
            }

            else if (text == "ㄴ" && keyboardName == KeyboardName.KOR_CHUNJIIN) //쌍자음
            {
                // Two-step cycle: ㄴ then ㄴ gives ㄹ. A third press sees ㄹ and appends a new ㄴ.
                if (seperatedStringSet.Length == 0)
                {
                    seperatedStringSet += 'ㄴ';
                }
                else if (seperatedStringSet[seperatedStringSet.Length - 1] == 12596)  //ㄴ - > 'ㄹ'
                {
                    seperatedStringSet = seperatedStringSet.Remove(seperatedStringSet.Length - 1, 1);
                    seperatedStringSet += 'ㄹ';
                }
                else
                {
                    seperatedStringSet += 'ㄴ';
                }
                for (int index = 0; index < seperatedStringSet.Length; index++)
                {
                    sm.Add(Convert.ToUInt16(seperatedStringSet[index]));
                }
                resultText = sm.GetCurrentString();
            }

            else if (text == "ㄷ" && keyboardName == KeyboardName.KOR_CHUNJIIN) //쌍자음
            {
                // Same three-state pattern as ㄱ: ㄷ→ㅌ→ㄸ, after which a further press appends ㄷ.
                if (seperatedStringSet.Length == 0)
                {
                    seperatedStringSet += 'ㄷ';
                }
                else if (seperatedStringSet[seperatedStringSet.Length - 1] == 12599)  //ㄷ - > 'ㅌ'
                {
                    seperatedStringSet = seperatedStringSet.Remove(seperatedStringSet.Length - 1, 1);
                    seperatedStringSet += 'ㅌ';
                }
                else if (seperatedStringSet[seperatedStringSet.Length - 1] == 12620)   //ㅌ - > 'ㄸ'
                {
                    seperatedStringSet = seperatedStringSet.Remove(seperatedStringSet.Length - 1, 1);
                    seperatedStringSet += 'ㄸ';
                }
                else
                {
                    seperatedStringSet += 'ㄷ';
                }
                for (int index = 0; index < seperatedStringSet.Length; index++)
                {
                    sm.Add(Convert.ToUInt16(seperatedStringSet[index]));
                }
                resultText = sm.GetCurrentString();
            }

            else if (text == "ㅂ" && keyboardName == KeyboardName.KOR_CHUNJIIN) //쌍자음
            {
                // Three-state pattern ㅂ→ㅍ→ㅃ, after which a further press appends ㅂ.
                if (seperatedStringSet.Length == 0)
                {
                    seperatedStringSet += 'ㅂ';
                }
                else if (seperatedStringSet[seperatedStringSet.Length - 1] == 12610)  //ㅂ - > 'ㅍ'
                {
                    seperatedStringSet = seperatedStringSet.Remove(seperatedStringSet.Length - 1, 1);
                    seperatedStringSet += 'ㅍ';
                }
                else if (seperatedStringSet[seperatedStringSet.Length - 1] == 12621)   //ㅍ - > 'ㅃ'
                {
                    seperatedStringSet = seperatedStringSet.Remove(seperatedStringSet.Length - 1, 1);
                    seperatedStringSet += 'ㅃ';
                }
                else
                {
                    seperatedStringSet += 'ㅂ';
                }
                for (int index = 0; index < seperatedStringSet.Length; index++)
                {
                    sm.Add(Convert.ToUInt16(seperatedStringSet[index]));
                }
                resultText = sm.GetCurrentString();
            }


            else if (text == "ㅅ" && keyboardName == KeyboardName.KOR_CHUNJIIN) //쌍자음
            {
                // Three-state pattern ㅅ→ㅎ→ㅆ, after which a further press appends ㅅ.
                if (seperatedStringSet.Length == 0)
                {
                    seperatedStringSet += 'ㅅ';
                }
                else if (seperatedStringSet[seperatedStringSet.Length - 1] == 12613)  //ㅅ - > 'ㅎ'
                {
                    seperatedStringSet = seperatedStringSet.Remove(seperatedStringSet.Length - 1, 1);
                    seperatedStringSet += 'ㅎ';
                }
                else if (seperatedStringSet[seperatedStringSet.Length - 1] == 12622)   //ㅎ - > 'ㅆ'
                {
                    seperatedStringSet = seperatedStringSet.Remove(seperatedStringSet.Length - 1, 1);
                    seperatedStringSet += 'ㅆ';
                }
                else
                {
                    seperatedStringSet += 'ㅅ';
                }
                for (int index = 0; index < seperatedStringSet.Length; index++)
                {
                    sm.Add(Convert.ToUInt16(seperatedStringSet[index]));
                }
                resultText = sm.GetCurrentString();
            }

            else if (text == "ㅈ" && keyboardName == KeyboardName.KOR_CHUNJIIN) //쌍자음
            {

                // Three-state pattern ㅈ→ㅊ→ㅉ, after which a further press appends ㅈ.
                if (seperatedStringSet.Length == 0)
                {
                    seperatedStringSet += 'ㅈ';
                }
                else if (seperatedStringSet[seperatedStringSet.Length - 1] == 12616)  //ㅈ - > 'ㅊ'
                {
                    seperatedStringSet = seperatedStringSet.Remove(seperatedStringSet.Length - 1, 1);
                    seperatedStringSet += 'ㅊ';
                }
                else if (seperatedStringSet[seperatedStringSet.Length - 1] == 12618)   //ㅊ - > 'ㅉ'
                {
                    seperatedStringSet = seperatedStringSet.Remove(seperatedStringSet.Length - 1, 1);
                    seperatedStringSet += 'ㅉ';
                }
                else
                {
                    seperatedStringSet += 'ㅈ';
                }
                for (int index = 0; index < seperatedStringSet.Length; index++)
                {
                    sm.Add(Convert.ToUInt16(seperatedStringSet[index]));
                }
                resultText = sm.GetCurrentString();
            }

            else if (text == "ㅇ" && keyboardName == KeyboardName.KOR_CHUNJIIN) //쌍자음
            {

                // Two-step cycle: ㅇ then ㅇ gives ㅁ. A third press sees ㅁ and appends a new ㅇ.
                if (seperatedStringSet.Length == 0)
                {
                    seperatedStringSet += 'ㅇ';
                }
                else if (seperatedStringSet[seperatedStringSet.Length - 1] == 12615)  //ㅇ - > 'ㅁ'
                {
                    seperatedStringSet = seperatedStringSet.Remove(seperatedStringSet.Length - 1, 1);
                    seperatedStringSet += 'ㅁ';
                }
                else
                {
                    seperatedStringSet += 'ㅇ';
                }
                for (int index = 0; index < seperatedStringSet.Length; index++)
                {
                    sm.Add(Convert.ToUInt16(seperatedStringSet[index]));

                }


                resultText = sm.GetCurrentString();
            }

            else
            {
                // Default for every key not handled above. This includes all keys under a layout
                // whose rules did not match, and multi-character text, which is appended whole.
                seperatedStringSet += text;
                // Same replay as the indexed loops in the other branches, written with foreach.
                foreach (char unicode_Int in seperatedStringSet)
                {
                    sm.Add(Convert.ToUInt16(unicode_Int));
                }
                resultText = sm.GetCurrentString();
            }
            // Strips every NUL from the output, which covers the markers added by the space key,
            // so they never reach the caller. resultText itself keeps any NULs.
            return resultText.Replace("\0", "");
        }
    }
}
