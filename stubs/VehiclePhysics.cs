// Stand-in for the outside vehicle physics package: the components that NewFeatures_Car gathers
// and turns off and on, as plain MonoBehaviours, with the Drivetrain's speed.
using UnityEngine;

public class Drivetrain : MonoBehaviour
{
	public float speed;
}

public class AerodynamicResistance : MonoBehaviour
{
}

public class SoundController : MonoBehaviour
{
}

public class Axles : MonoBehaviour
{
}

public class AxisCarController : MonoBehaviour
{
}

public class BrakeLights : MonoBehaviour
{
}
