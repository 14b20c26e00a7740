/// <summary>
/// One delegate takes a config object, and the other tests a string and returns a bool.
/// </summary>
public delegate void ConfigUpdateHandler(YandexAppMetricaConfig config);

public delegate bool StringChecker(string str);
