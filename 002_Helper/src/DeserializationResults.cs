/// <summary>
/// Possible deserialization outcomes. LOADED_DATA is 0, the default value.
/// </summary>
public enum DeserializationResults
{
  LOADED_DATA,
  DATA_NOT_FOUND,
  CRITICAL_FAILURE,
  VERSIONS_MISMATCH,
}
