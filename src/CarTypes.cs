/// <summary>
/// The value is the car's index in GameManager's car list.
/// </summary>
public enum CarTypes
{
    DefaultCar,
    LightningCar,
    PinkCar,
    RetroCar
}
