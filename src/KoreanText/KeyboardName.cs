/// <summary>
/// Names the keyboard layouts; each value but KOR_CHUNJIIN is the x:Name of a layout grid in
/// HanGul_QWERTY.xaml, and KOR_CHUNJIIN names the adapter's Chunjiin rules.
/// </summary>
public enum KeyboardName
{
    KOR_EASYHANGUL,
    KOR_QWERTY_LOWER,
    KOR_QWERTY_UPPER,
    ENG_QWERTY_LOWER,
    ENG_QWERTY_UPPER,
    SYM_QWERTY_LOWER,
    SYM_QWERTY_UPPER,
    KOR_CHUNJIIN
}
