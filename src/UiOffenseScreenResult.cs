/*
 * Carries a Stage from the offense screen in a settable property.
 */
using UnityEngine;



public class UiOffenseScreenResult
{
    public Stage LaunchStage { get; set; }
}
