/// <summary>
/// How two condition results are combined (HelperData.Compare).
/// </summary>
public enum Operations
{
	AND = 0,
	OR = 1,
	XOR = 2
}
