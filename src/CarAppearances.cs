/// <summary>
/// Car colours in the car grid's slot order; values above Black are the premium cars. A name gives
/// the sprite "Arts/Cars/Car{name}" and the pool prefab "Car_{name}".
/// </summary>
public enum CarAppearances
{
    // default(CarAppearances): no car, read by GameFlowManager as "no second player".
    None = 0,
    Red,
    Orange,
    Yellow,
    Green,
    Lightblue,
    Blue,
    Purple,
    Black,
    RedAdvanced,
    OrangeAdvanced,
    YellowAdvanced,
    GreenAdvanced,
    LightblueAdvanced,
    BlueAdvanced,
    PurpleAdvanced,
    BlackAdvanced
}
