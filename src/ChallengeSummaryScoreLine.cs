using UnityEngine;
using Obtebex.DataStructs;

public class ChallengeSummaryScoreLine : GenericDisplay<Round> {

	public delegate void LoadRecap(Round round);
	public static event LoadRecap OnLoadRecap;

	public override void UpdateDisplay() {
	}
}
