/*
 * Shared constants and the two comparison helpers that conditions and helper groups use to combine
 * boolean results and test numeric values.
 */
namespace Helper
{
  public static class HelperData
  {
    /// <summary>
    /// Sentinel meaning no specific ID, used as the default for highlight targets and condition
    /// IDs.
    /// </summary>
    public const int AnyID = -1;
    public const string AnyIDValue = "- ANY -";

    public static string[] ComparisonTypesStrings = new string[]{"<", "<=", "=", ">", ">="};

    public static bool Compare(bool bFirstResult, bool bSecondResult, Operations operation)
    {
      // An operation not matched by any case leaves the result false.
      bool result = false;
      switch (operation)
      {
      case Operations.AND: result = bFirstResult && bSecondResult; break;
      case Operations.OR : result = bFirstResult || bSecondResult; break;
      case Operations.XOR: result = bFirstResult ^ bSecondResult; break;
      }

      return result;
    }

    public static bool Compare(float firstValue, float secondValue, ComparisonTypes comparisonType)
    {
      bool result = false;
      switch (comparisonType)
      {
      // Equality is exact float equality, so values that differ only by rounding error compare
      // unequal.
      case ComparisonTypes.EQUALS:        result = firstValue == secondValue; break;
      case ComparisonTypes.LESS:          result = firstValue <  secondValue; break;
      case ComparisonTypes.LESS_OR_EQUAL: result = firstValue <= secondValue; break;
      case ComparisonTypes.MORE:          result = firstValue >  secondValue; break;
      case ComparisonTypes.MORE_OR_EQUAL: result = firstValue >= secondValue; break;
      }

      return result;
    }
  }
}
