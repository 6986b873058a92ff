/*
 * Tuning values for one unit's flocking: which behaviours are on, their weights, the speed and
 * force caps, and the desired distances.
 */
namespace V2
{
	public class FlockConfig
	{
		public bool willSeperate = true;
		public bool willAlign = true;
		public bool willCohesion = true;
		
		public float seperatorTrendFactor = 1f;
		public float alignTrendFactor = 1f;
		public float cohesionTrendFactor = 1f;
		
		public float maxSpeed = 20f;
		public float maxForce = 10f;
		public float sepDesire = 20f;
		public float alignDesire = 20f;
		public float cohesionDesire = 30f;
	}
}
