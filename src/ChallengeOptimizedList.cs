using UnityEngine;
using Obtebex.DataStructs;

/// <summary>
/// All list behaviour comes from OptimizedVList.
/// </summary>
public class ChallengeOptimizedList : OptimizedVList<Challenge> {

}
