/// <summary>
/// Declares eight public methods named after character activities, each with an empty body, so
/// calling any of them does nothing.
/// </summary>
public class SoundAnimation
{
    public void Snoring()
    {
    }

    public void Thinking()
    {
    }

    public void PushUp()
    {
    }

    public void Strech()
    {
    }

    public void DrinkingCoffee()
    {
    }

    public void Painting()
    {
    }

    public void WateringFlowers()
    {
    }
    
    public void Walking()
    {
    }
}
