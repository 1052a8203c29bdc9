/*
 * Builds Hangul text from single compatibility jamo fed one at a time to Add(ushort). The pending
 * syllable's parts sit in initial, middle and final, and state records how far the syllable has
 * got. When a key can't join the pending syllable, NewCharacter composes it through Combine,
 * appends it to buffer and clears it, and the key then starts the next syllable. The combination
 * tables let pairs merge into compound vowels or double finals. A vowel typed after a final moves
 * that final, or the second half of a double final, into the next syllable. GetCurrentString
 * returns the finished text plus the pending syllable, without closing the syllable.
 */
using System;
using System.Text;

namespace KoreanText.HangulKeypad
{
    // 구현 할 때 초성 중성 종성 먼저 완성하고 결합
    public class HangulStateMachine
    {
        /// <summary>
        /// Result of GetCharacterType. Add closes the syllable on NotHangul; otherwise it picks the
        /// consonant or vowel branch of the current state.
        /// </summary>
        private enum CharacterType
        {
            NotHangul,
            Consonant,
            Vowel
        }

        /// <summary>
        /// Combine uses the position of a code in this list, not the code itself, in the syllable
        /// formula, so reordering entries changes every composed syllable.
        /// </summary>
        private ushort[] initial_consonant = new ushort[]
        {
            0x3131, 0x3132, 0x3134, 0x3137, 0x3138, 0x3139,
            0x3141, 0x3142, 0x3143, 0x3145, 0x3146, 0x3147,
            0x3148, 0x3149, 0x314a, 0x314b, 0x314c, 0x314d, 0x314e
        };

        /// <summary>
        /// Each row holds the first jamo, the second jamo and their merged result.
        /// CanCombineConsonant matches columns 0 and 1. BreakCombinedConsonant matches column 2 and
        /// returns the two parts, and the first row with a matching result wins.
        /// </summary>
        private ushort[][] consonant_combination = new ushort[][]
        {
            new ushort[] { 0x3131, 0x3145, 0x3133 },    // ㄱ->ㅅ
            new ushort[] { 0x3134, 0x3148, 0x3135 },    // ㄴ->ㅈ
            new ushort[] { 0x3134, 0x314e, 0x3136 },    // ㄴ->ㅎ
            new ushort[] { 0x3139, 0x3131, 0x313a },    // ㄹ->ㄱ
            new ushort[] { 0x3139, 0x3141, 0x313b },    // ㄹ->ㅁ
            new ushort[] { 0x3139, 0x3142, 0x313c },    // ㄹ->ㅂ
            new ushort[] { 0x3139, 0x3145, 0x313d },    // ㄹ->ㅅ
            new ushort[] { 0x3139, 0x314c, 0x313e },    // ㄹ->ㅌ
            new ushort[] { 0x3139, 0x314d, 0x313f },    // ㄹ->ㅍ
            new ushort[] { 0x3139, 0x314e, 0x3140 },    // ㄹ->ㅎ
            new ushort[] { 0x3142, 0x3145, 0x3144 }     // ㅂ->ㅅ
        };

        /// <summary>
        /// Rows follow the consonant layout. No merged result is the first element of any row, so a
        /// vowel can merge at most once.
        /// </summary>
        private ushort[][] vowel_combination = new ushort[][]
        {
            new ushort[] { 0x3157, 0x314f, 0x3158 },    // ㅗ->ㅏ   ->ㅘ
            new ushort[] { 0x3157, 0x3150, 0x3159 },    // ㅗ->ㅐ   ->ㅙ
            new ushort[] { 0x3157, 0x3163, 0x315a },    // ㅗ->ㅣ   ->ㅚ

            new ushort[] { 0x315c, 0x3153, 0x315d },    // ㅜ->ㅓ   ->ㅝ
            new ushort[] { 0x315c, 0x3154, 0x315e },    // ㅜ->ㅔ   ->ㅞ
            new ushort[] { 0x315c, 0x3163, 0x315f },    // ㅜ->ㅣ   ->ㅟ

            new ushort[] { 0x3161, 0x3163, 0x3162 },    // ㅡ->ㅣ   ->ㅢ
        };

        /// <summary>
        /// These consonants can open a syllable but never close it. IsNotForFinal checks them in
        /// states 5 and 6, and Combine's final numbering skips the same three codes.
        /// </summary>
        private ushort[] consonant_not_for_final = new ushort[] { 0x3138, 0x3143, 0x3149 };

        /// <summary>
        /// Step from 0 to 8, following the scheme above Add(ushort). State 0 is only set at start
        /// and after a non-Hangul key has closed the syllable, so nothing is pending there.
        /// </summary>
        private int state = 0;
        /// <summary>
        /// Each part of the pending syllable holds a compatibility code point, with 0 meaning
        /// empty. NewCharacter resets all three after appending.
        /// </summary>
        private ushort initial = 0;
        private ushort middle = 0;
        private ushort final = 0;

        /// <summary>
        /// Holds finished text only; the pending syllable joins it when NewCharacter runs.
        /// </summary>
        private StringBuilder buffer = new StringBuilder();

        private CharacterType GetCharacterType(ushort ch)
        {
            // The bounds cover the consonant block followed by the vowel block. Any other code,
            // including an already composed syllable, counts as NotHangul.
            if (ch >= 0x3131 && ch <= 0x314e)
                return CharacterType.Consonant;
            else if (ch >= 0x314f && ch <= 0x3163)
                return CharacterType.Vowel;
            return CharacterType.NotHangul;
        }

        /// <summary>
        /// A syllable is composed only when it has both an initial and a vowel. With no initial,
        /// the vowel is returned as a plain jamo, or the final if there is no vowel. With an
        /// initial but no vowel, the initial alone is returned.
        /// </summary>
        private char Combine(ushort i, ushort m, ushort f)
        {
            if (initial == 0)
            {
                if (middle == 0)
                    return Convert.ToChar(final);
                else
                    return Convert.ToChar(middle);
            }
            else if (middle == 0) 
                return Convert.ToChar(initial);
            
            // The loop replaces i with its position in initial_consonant; for example, the first
            // entry becomes 0.
            ushort index;

            // 초성 값을 initial_consonant 목록의 인덱스로 변환
            for (index = 0; index < initial_consonant.Length; ++index)
                if (initial_consonant[index] == i)
                {
                    i = index;
                    break;
                }

            // 중성 값을 인덱스로 보정 (ㅏ = 0)
            if (m != 0)
                m -= 0x314f;
            

            // final값(종성)이 존재하면 값 보정
            int adder;
            if (final != 0)
            {
                // adder counts how many of the three non-final codes lie below f, so the final
                // numbering skips them. For f = 0x3139, only 0x3138 is smaller, adder is 1, and f
                // becomes 0x3139 - 0x3130 - 1 = 8. For f = 0x3131, f becomes 1, which leaves 0 to
                // mean no final.
                adder = 0;
                if (f > 0x3138) ++adder;
                if (f > 0x3143) ++adder;
                if (f > 0x3149) ++adder;
                f = (ushort)(f - 0x3130 - adder);
            }

            // 초성, 중성, 종성을 조합하여 완성형 문자 반환
            ushort c = (ushort)(0xAC00 + i * (21 * 28) + m * (28) + f);
            // Uses the Unicode layout of 21 vowels times 28 finals per initial. Initial index 2,
            // vowel index 0 and final 8 give 0xAC00 + 1176 + 0 + 8 = 0xB0A0.
            return Convert.ToChar(c);
        }

        /// <summary>
        /// Appends raw text without touching the pending syllable, so a syllable in progress shows
        /// after this text in GetCurrentString.
        /// </summary>
        public void Add(string ch)
        {
            buffer.Append(ch);
        }


        // 초기값(가) 초기상태
        // 한글값 초기값
        // 초성입력 state 1
        // 중성입력 state 2

        /*
         * state 0
         * 초성, 중성 
         * 초성  -> state1
         * 중성  -> state2
         * 
         * state 1
         * 인자값에 설정된 초성 값(조합), 중성, 초성(새로 입력 받음)
         * 조합 -> state3
         * 중성 -> state5
         * 초성(새로 입력 받음) -> state1 기존에 값조합해서 새로 set함.
         * 
         * state 2
         * 중성(조합), 중성(새로 입력 받음), 초성(새로 입력 받음)
         * 중성(조합)   -> state4
         * 중성(새로 입력 받음)   -> state2 기존 중성 새로 set함
         * 초성(새로 입력 받음)   -> state1 기존 중성 새로 set함
         * 
         * state 3
         * 초성(새로 입력 받음), 중성(새로 입력 받음)
         * 초성(새로 입력 받음) -> state1 
         * 중성(새로 입력 받음) -> state2 
         * 
         * state 4
         * 초성(새로 입력 받음), 중성(새로 입력 받음)
         * 초성(새로 입력 받음) -> state1 
         * 중성(새로 입력 받음) -> state2 
         * 
         * state 5
         * 받침, 중성(조합), 초성(새로 입력 받음)
         * 받침  -> state7
         * 중성(조합)   -> state6
         * 중성(새로 입력 받음)   -> state2
         * 초성(받침 불가)   -> state1   
         * 
         * state 6
         * 받침, 중성(새로 입력 받음), 초성(새로 입력 받음)
         * 받침 -> state7
         * 중성(새로 입력 받음) -> state2
         * 초성(받침 불가) -> state1
         * 
         * state 7
         * 받침(조합), 중성(새로 입력 받음)
         * 받침(조합) -> state8
         * 중성(새로 입력 받음) -> state5 받침을 다음 글자의 초성으로
         * 받침(조합X) -> state1
         *
         * state 8
         * 겹받침
         * 초성(새로 입력 받음) -> state1
         * 중성(새로 입력 받음) -> state5 겹받침을 나누어 다음 글자의 초성으로
         */ 
        public void Add(ushort ch)
        {
            CharacterType characterTpye = GetCharacterType(ch);

            if (characterTpye == CharacterType.NotHangul)
            {
                // Any non-Hangul character finishes the current syllable and is then appended as
                // it is; the next jamo starts a new syllable.
                NewCharacter(ch);
                state = 0;
                return;
            }

            // Outputs of the combine helpers; each is read only in the branch that filled it.
            ushort c;
            ushort m;
            ushort f;

            switch (state)
            {
                case 0:
                    switch (characterTpye)
                    {
                        case CharacterType.Consonant:
                            initial = ch;
                            state = 1;
                            break;
                        case CharacterType.Vowel:
                            middle = ch;
                            state = 2;
                            break;
                    }
                    break;
                case 1:
                    switch (characterTpye)
                    {
                        case CharacterType.Consonant:
                            // Two consonants that form a listed pair become a final with no
                            // initial. Combine then shows it as a plain jamo, and state 3 closes
                            // it on the next key.
                            if (CanCombineConsonant(initial, ch, out c))
                            {
                                initial = 0;
                                final = c;
                                state = 3;
                            }
                            else { NewCharacter(); initial = ch; state = 1; } //새로운 문자
                            break;
                        case CharacterType.Vowel:
                            middle = ch;
                            state = 5;
                            break;
                    }
                    break;
                case 2:
                    switch (characterTpye)
                    {
                        case CharacterType.Consonant:
                            NewCharacter(); initial = ch; state = 1;
                            break;
                        case CharacterType.Vowel:
                            if (CanCombineVowel(middle, ch, out m))
                            {
                                middle = m;
                                state = 4;
                            }
                            else { NewCharacter(); middle = ch; state = 2; } //새로운 문자
                            break;
                    }
                    break;
                case 3:
                    switch (characterTpye)
                    {
                        case CharacterType.Consonant:
                            NewCharacter(); initial = ch; state = 1;
                            break;
                        case CharacterType.Vowel:
                            NewCharacter(); middle = ch; state = 2;
                            break;
                    }
                    break;
                case 4:
                    switch (characterTpye)
                    {
                        case CharacterType.Consonant:
                            NewCharacter(); initial = ch; state = 1;
                            break;
                        case CharacterType.Vowel:
                            NewCharacter(); middle = ch; state = 2;
                            break;
                    }
                    break;
                case 5:
                    switch (characterTpye)
                    {
                        case CharacterType.Consonant:
                            // In states 5 and 6, a consonant that can't be a final opens a new
                            // syllable. Any other consonant becomes the tentative final of state
                            // 7.
                            if (IsNotForFinal(ch)) { NewCharacter(); initial = ch; state = 1; } //새로운 문자
                            else { final = ch; state = 7; }
                            break;
                        case CharacterType.Vowel:
                            if (CanCombineVowel(middle, ch, out m))
                            {
                                middle = m;
                                state = 6;
                            }
                            else { NewCharacter(); middle = ch; state = 2; } //새로운 문자
                            break;
                    }
                    break;
                case 6:
                    switch (characterTpye)
                    {
                        case CharacterType.Consonant:
                            if (IsNotForFinal(ch)) { NewCharacter(); initial = ch; state = 1; } //새로운 문자
                            else { final = ch; state = 7; }
                            break;
                        case CharacterType.Vowel:
                            NewCharacter(); middle = ch; state = 2;
                            break;
                    }
                    break;
                case 7:
                    switch (characterTpye)
                    {
                        case CharacterType.Consonant:
                            // A second final merges only if the pair is listed in
                            // consonant_combination. Otherwise the syllable closes and the
                            // consonant opens the next one.
                            if (CanCombineConsonant(final, ch, out f))
                            {
                                final = f;
                                state = 8;
                            }
                            else { NewCharacter(); initial = ch; state = 1; } //새로운 문자
                            break;
                        case CharacterType.Vowel:
                            {
                                // The final is cleared before NewCharacter so the closed syllable
                                // has none. It then becomes the initial that goes with the new
                                // vowel.
                                ushort save_initial = final;
                                final = 0;
                                NewCharacter();
                                initial = save_initial;
                                middle = ch;
                                state = 5;
                            }
                            break;
                    }
                    break;
                case 8:
                    switch (characterTpye)
                    {
                        case CharacterType.Consonant:
                            NewCharacter(); 
                            initial = ch; 
                            state = 1;
                            break;
                        case CharacterType.Vowel:
                            {
                                ushort next_initial;
                                // The first part of the double final stays in the closed syllable
                                // and the second part opens the next. In state 8, final always
                                // came from column 2 of consonant_combination, so the lookup finds
                                // a row.
                                final = BreakCombinedConsonant(final, out next_initial);
                                NewCharacter();
                                initial = next_initial;
                                middle = ch;
                                state = 5;
                            }
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// Scans rows in table order; combined is 0 when no row matches.
        /// </summary>
        private bool CanCombineConsonant(ushort ch1, ushort ch2, out ushort combined)
        {
            foreach (ushort[] combination in consonant_combination)
            {
                if (combination[0] == ch1 && combination[1] == ch2)
                {
                    combined = combination[2];
                    return true;
                }
            }
            combined = 0;
            return false;
        }

        private bool CanCombineVowel(ushort ch1, ushort ch2, out ushort combined)
        {
            foreach (ushort[] combination in vowel_combination)
            {
                if (combination[0] == ch1 && combination[1] == ch2)
                {
                    combined = combination[2];
                    return true;
                }
            }
            combined = 0;
            return false;
        }

        /// <summary>
        /// Reverse lookup by merged value. It throws when the value is not any row's result, and
        /// Add calls it only in state 8.
        /// </summary>
        private ushort BreakCombinedConsonant(ushort final, out ushort next_initial)
        {
            foreach (ushort[] combination in consonant_combination)
            {
                if (final == combination[2])
                {
                    next_initial = combination[1];
                    return combination[0];
                }
            }
            throw new Exception();
        }

        private bool IsNotForFinal(ushort ch)
        {
            for (int i = 0; i < consonant_not_for_final.Length; ++i)
                if (consonant_not_for_final[i] == ch)
                    return true;
            return false;
        }

        private void NewCharacter()
        {
            // With nothing pending this appends nothing, so a second call in a row adds no
            // character.
            if (initial != 0 || middle != 0 || final != 0)
            {
                char c = Combine(initial, middle, final);
                // Combine reads the fields rather than its arguments in its first checks, so the
                // fields are cleared only after it returns.
                initial = middle = final = 0;
                buffer.Append(c);
            }
        }

        private void NewCharacter(ushort ch)
        {
            // Closing the syllable first keeps it ahead of ch in the buffer.
            NewCharacter();
            buffer.Append(Convert.ToChar(ch));
        }

        public string GetCurrentString()
        {
            // Reads without closing the syllable: it is composed again on each call and stays
            // open, so the next jamo can still join it.
            if (initial == 0 && middle == 0 && final == 0)
                return buffer.ToString();

            return buffer.ToString() + Combine(initial, middle, final);
        }
    }
}
