/*
 * Holds inspector-tunable battle constants: ten squad start positions, charge speed and distance,
 * minion formation spacing, flocking weights, separation per troop type, and arrow flight values.
 */
using UnityEngine;

public class BattleConfigScript : MonoBehaviour
{
    // Location positions
    public float[] squadInitialPosX = new float[] {
        -750f, -750f, -750f, -750f, -750f,
        +750f, +750f, +750f, +750f, +750f,
    };

    /// <summary>
    /// Index i pairs with squadInitialPosX[i]. The first five slots sit at x = -750 and the last
    /// five at x = +750, and each side is stacked from y = 700 down to -700 in steps of 350.
    /// </summary>
    public float[] squadInitialPosY = new float[] {
            + 700f, + 350f, + 0f, -350f, -700f,
            + 700f, + 350f, + 0f, -350f, -700f,
    };

    // Charge
    public float chargeSpeed = 1.4f;
    public float chargeDisAbsolute = -1f;
    public float chargeDisRelative = 10f;

    // Minion
    public int minionCount = 25;
    public float minionIntervalX = 80;
    public float minionIntervalY = 80;
    public float minionTrivialOffset = 7f;
    public float flockSepFactor = 1.5f;
    public float flockCohFactor= 1.0f;

    public float flockOnMove = 8f;
    public float aiOnMove = 1f;
    public float flockOnFight = 8f;
    public float aiOnFight = 1f;

    public int trackCountMax = 10;

    public float sep_Cavalry = 60f;
    public float sep_Swordman = 45f;
    public float sep_Pikeman = 40f;
    public float sep_Bowman = 35f;

    // bullet & range skill
    public float arrowSpeed = 800;
    public float arrowHeight = 0.35f;
}
