/*
 * A MonoBehaviour that adds no data or behaviour of its own.
 */
using UnityEngine;
using UniRx;

public class MatchGoalManager : MonoBehaviour
{
}   
