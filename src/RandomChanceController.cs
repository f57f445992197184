/*
 * Rolls a chance every deltaTime seconds and raises elapsed when the roll succeeds, then stops
 * rolling until StartCountdown re-arms it and restarts the timer.
 */
using UnityEngine;

public class RandomChanceController : MonoBehaviour
{
	public delegate void CountdownElapsed();
	public event CountdownElapsed elapsed;

    private float previousTime = 0f;
    public float deltaTime = 1.5f;
    [Range(0f, 1f)]
    public float percentChance = 0.3f;

    private bool countdownState = true;

    private void Update()
    {
        Countdown();
    }

    private void Countdown()
    {
        if (countdownState && Time.time - previousTime >= deltaTime)
        {
            // With no subscriber nothing fires and the rolls continue; a failed roll simply waits
            // another deltaTime.
            if (elapsed != null && Random.value <= percentChance)
            {
                elapsed.Invoke();
                countdownState = false;
            }
            previousTime = Time.time;
        }
    }

    public void StartCountdown()
    {
        countdownState = true;
        previousTime = Time.time;
    }
}
