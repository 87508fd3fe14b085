/// <summary>
/// Values behave like flags: HasSymbolAndMatch equals HasSymbol plus HasMatch (1 + 2 = 3).
/// </summary>
internal enum MatchState
{
    HasSymbol = 1,
    HasMatch = 2,
    HasSymbolAndMatch = 3,
}
