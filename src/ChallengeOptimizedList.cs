using UnityEngine;
using Obtebex.DataStructs;

/// <summary>
/// All list behaviour comes from OptimizedVList. The empty Start and Update add nothing.
/// </summary>
public class ChallengeOptimizedList : OptimizedVList<Challenge> {

	void Start ()
	{
		
	}

	void Update ()
	{
		
	}

}
