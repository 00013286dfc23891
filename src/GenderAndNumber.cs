/// <summary>
/// Grammatical gender and number combinations, with None for unspecified.
/// </summary>
public enum GenderAndNumber
{
    None,
    Masculine,
    MasculineSingular,
    MasculinePlural,
    Feminine,
    FeminineSingular,
    FemininePlural,
    Singular,
    Plural
}
