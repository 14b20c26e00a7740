/// <summary>
/// How a current value is compared against a required one (HelperData.Compare). The values index
/// HelperData.ComparisonTypesStrings ("<", "<=", "=", ">", ">=").
/// </summary>
public enum ComparisonTypes
{
	LESS = 0,
	LESS_OR_EQUAL = 1,
	EQUALS = 2,
	MORE = 3,
	MORE_OR_EQUAL = 4
}
