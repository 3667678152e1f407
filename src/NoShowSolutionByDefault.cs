using UnityEngine;

/* Because of a bug in 1.02, the game displayed the solution to some players */
/* Therefore set ShowSolution to false */
public class NoShowSolutionByDefault : MonoBehaviour
{
    /// <summary>
    /// Runs each time this object starts, overwriting any saved ShowSolution choice.
    /// </summary>
    private void Start()
    {
        PlayerPreferences.SetShowSolution(false);
    }
}
