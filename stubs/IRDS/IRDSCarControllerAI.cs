// Stand-in for the IRDS racing AI: one car's controller (only what the game reads so far).
using UnityEngine;

public class IRDSCarControllerAI : MonoBehaviour
{
    public int racePosition;
}
