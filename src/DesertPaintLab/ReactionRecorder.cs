namespace DesertPaintLab
{
	public class ReactionRecorder
	{
		public delegate void ReactionRecordedHandler (Reagent reagent1, Reagent reagent2, Reaction reaction);
		public event ReactionRecordedHandler OnReactionRecorded;

		private static ReactionRecorder instance = new ReactionRecorder();
		public static ReactionRecorder Instance { get { return instance; } }

		public void SetPixelMultiplier (int multiplier) { }
		public void SetInterfaceSize (InterfaceSize size) { }
	}
}
