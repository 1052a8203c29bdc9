/*
 * Checks Hangul composition apart from any page. HangulConvertingAdapter is fed whole key names
 * one at a time for a chosen keyboard, HangulStateMachine is fed single jamo characters, and each
 * case reads back only the text after its last key. Every case builds a new adapter or machine, so
 * no composing state carries between cases. The last test covers how
 * StaticMethods.SetTextAsDefault refills emptied fields.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using KoreanText.HangulKeypad;
using MergedKorean.UserControls.HangulKeypad;
using SeldaNex.Classes;
using Xunit;

namespace SeldaNex.Tests
{
    public class CompositionTests
    {
        /// <summary>
        /// Keeps only the adapter's string after the final key; with no keys it returns null.
        /// </summary>
        static string Type(KeyboardName keyboard, params string[] keys)
        {
            var adapter = new HangulConvertingAdapter();
            string result = null;
            foreach (var key in keys)
                result = adapter.GetCurrentString(key, keyboard);
            return result;
        }

        /// <summary>
        /// The composed text is read once, after every character has been added.
        /// </summary>
        static string Compose(string jamo)
        {
            var machine = new HangulStateMachine();
            foreach (var c in jamo)
                machine.Add(c);
            return machine.GetCurrentString();
        }

        [Fact]
        public void AdapterComposesJamoIntoASyllable()
        {
            Assert.Equal("한", Type(KeyboardName.KOR_QWERTY_LOWER, "ㅎ", "ㅏ", "ㄴ"));
        }

        /// <summary>
        /// Worked example: ㄷ ㅏ ㄹ ㄱ gives 닭, and a following ㅏ takes the ㄱ as its initial, leaving 달
        /// and 가.
        /// </summary>
        [Theory]
        [InlineData("ㄱㅏㄴㅏ", "가나")]      // a final moves on to the next syllable
        [InlineData("ㄷㅏㄹㄱㅏ", "달가")]    // a double final is split
        [InlineData("ㄷㅏㄹㄱ", "닭")]
        [InlineData("ㄱㅏㄸ", "가ㄸ")]        // ㄸ ㅃ ㅉ are never a final
        [InlineData("ㄱㅏㅃㅏ", "가빠")]
        [InlineData("ㄱㅏㅉ", "가ㅉ")]
        [InlineData("ㄱㅗㅏ", "과")]          // vowels join
        [InlineData("ㅡㅣ", "ㅢ")]
        [InlineData("ㄱㅅ", "ㄳ")]            // two consonants join with no vowel
        [InlineData("ㅎㅏa", "하a")]          // anything else ends the syllable
        [InlineData("ㄱaㅏㄴㄷ", "ㄱaㅏㄴㄷ")]  // and the next jamo starts a new one
        public void StateMachineComposes(string jamo, string expected)
        {
            Assert.Equal(expected, Compose(jamo));
        }

        /// <summary>
        /// § is the stroke key and ¤ the double key, each acting on the last jamo. ㄴ § gives ㄷ and
        /// a second § gives ㅌ, while ㄱ § § returns to ㄱ through ㅋ; ¤ with nothing typed leaves the
        /// text empty.
        /// </summary>
        [Theory]
        [InlineData("ㄱ § §", "ㄱ")]           // stroke and double cycles
        [InlineData("ㄴ § §", "ㅌ")]
        [InlineData("ㅇ §", "ㅎ")]
        [InlineData("ㅇ ㅏ §", "야")]
        [InlineData("ㄱ ¤ ㅏ", "까")]
        [InlineData("ㄱ ¤ ¤", "ㄱ")]
        [InlineData("ㅅ ¤", "ㅆ")]
        [InlineData("¤", "")]
        [InlineData("ㅇ ㅏ ㅏ", "어")]         // vowel presses
        [InlineData("ㅇ ㅗ ㅗ", "우")]
        [InlineData("ㅇ ㅗ ㅗ ㅏ", "워")]
        [InlineData("ㅇ ㅏ ㅣ", "애")]         // ㅣ joins
        [InlineData("ㅇ ㅏ ㅏ ㅣ", "에")]
        [InlineData("ㅇ ㅗ ㅏ ㅣ", "왜")]
        [InlineData("ㅇ ㅗ ㅗ ㅏ ㅣ", "웨")]
        [InlineData("ㅇ ㅏ space delete", "아")] // delete after space
        [InlineData("ㅇ ㅏ space delete delete", "ㅇ")]
        [InlineData("ㅇ ㅏ space delete ㄴ", "아ㄴ")]
        [InlineData("ㅇ ㅏ enter ㄴ", "아\nㄴ")]
        [InlineData("delete", "")]               // nothing to delete
        [InlineData("space delete delete", "")]
        public void EasyHangulRules(string keys, string expected)
        {
            // Space, delete and enter are key names, so the data is split on spaces. Delete
            // removes one jamo or one space at a time, as ㅇ ㅏ space delete delete leaves ㅇ.
            Assert.Equal(expected, Type(KeyboardName.KOR_EASYHANGUL, keys.Split(' ')));
        }

        [Fact]
        public void EasyRulesApplyOnlyToTheEasyKeypad()
        {
            // On QWERTY the same keys are literal: § is typed as itself, and a second ㅏ starts a
            // new syllable instead of becoming ㅓ.
            Assert.Equal("ㄱ§", Type(KeyboardName.KOR_QWERTY_LOWER, "ㄱ", "§"));
            Assert.Equal("아ㅏ", Type(KeyboardName.KOR_QWERTY_LOWER, "ㅇ", "ㅏ", "ㅏ"));
        }

        /// <summary>
        /// Chunjiin builds vowels from ㆍ, ㅡ and ㅣ, as ㅣ ㆍ gives ㅏ and ㆍ ㅣ gives ㅓ. Repeating a
        /// consonant cycles it, as ㄱ, ㅋ, ㄲ.
        /// </summary>
        [Theory]
        [InlineData("ㅇ ㅣ ㆍ", "아")]           // ㆍ, ㅡ and ㅣ strokes
        [InlineData("ㅇ ㅣ ㆍ ㆍ", "야")]
        [InlineData("ㅇ ㆍ ㅣ", "어")]
        [InlineData("ㅇ ㆍ ㆍ ㅣ", "여")]
        [InlineData("ㅇ ㆍ ㅡ", "오")]
        [InlineData("ㅇ ㆍ ㆍ ㅡ", "요")]
        [InlineData("ㅇ ㅡ ㆍ", "우")]
        [InlineData("ㅇ ㅡ ㆍ ㆍ", "유")]
        [InlineData("ㅇ ㅣ ㆍ ㅣ", "애")]
        [InlineData("ㅇ ㅡ ㆍ ㅣ", "위")]
        [InlineData("ㅇ ㅡ ㅣ", "의")]
        [InlineData("ㄱ ㄱ ㅣ", "키")]           // consonant cycles
        [InlineData("ㄱ ㄱ ㄱ ㅣ", "끼")]
        [InlineData("ㄴ ㄴ ㅣ", "리")]
        [InlineData("ㄷ ㄷ ㄷ ㅣ", "띠")]
        [InlineData("ㅂ ㅂ ㅣ", "피")]
        [InlineData("ㅅ ㅅ ㅅ ㅣ", "씨")]
        [InlineData("ㅈ ㅈ ㅈ ㅣ", "찌")]
        [InlineData("ㅇ ㅇ ㅣ", "미")]
        public void ChunjiinRules(string keys, string expected)
        {
            Assert.Equal(expected, Type(KeyboardName.KOR_CHUNJIIN, keys.Split(' ')));
        }

        [Fact]
        public void SetTextAsDefaultRefillsOnlyEmptyFields()
        {
            // Each element takes the text at its own index, and only if its text is empty: 010
            // survives while both blank fields take their defaults.
            var empty = new TextBlock { Text = "" };
            var typed = new TextBox { Text = "010" };
            var blank = new TextBox { Text = "" };
            StaticMethods.SetTextAsDefault(new FrameworkElement[] { empty, typed, blank }, new[] { "내용", "수신", "참조" });
            Assert.Equal(new[] { "내용", "010", "참조" }, new[] { empty.Text, typed.Text, blank.Text });

            // An empty TextBlock after a Border is not refilled, nor is a lone TextBlock given two
            // defaults; both stay empty.
            var after = new TextBlock { Text = "" };
            StaticMethods.SetTextAsDefault(new FrameworkElement[] { new Border(), after }, new[] { "a", "b" });
            Assert.Equal("", after.Text);
            StaticMethods.SetTextAsDefault(new FrameworkElement[] { after }, new[] { "a", "b" });
            Assert.Equal("", after.Text);
        }
    }
}
