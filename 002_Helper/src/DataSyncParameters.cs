/// <summary>
/// Flags pending sync tasks; isDone turns true once all four flags are false, ignoring filePath.
/// </summary>
public class DataSyncParameters
{
    public bool updateClientConfigs = false;
    public bool uploadSave = false;
    public bool downloadSave = false;
    public bool sendFile = false;
    public string filePath = string.Empty;


    public bool isDone { get { return !(updateClientConfigs || uploadSave || downloadSave || sendFile); } }
}
