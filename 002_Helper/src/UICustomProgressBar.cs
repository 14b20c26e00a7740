/// <summary>
/// The progress bar of the HUD's buttons and 3D progress indicators.
/// </summary>
public class UICustomProgressBar : ProgressBar
{
}
