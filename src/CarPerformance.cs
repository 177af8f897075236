/// <summary>
/// The car chooser's performance bars and the values they move toward.
/// </summary>
[System.Serializable]
public class CarPerformance
{
    public ProgressBar accelerationBar;
    public ProgressBar speedBar;
    public ProgressBar steerBar;
    public ProgressBar impactBar;

    public float targetSpeedValue;
    public float targetSteerValue;
    public float targetImpactValue;
}
