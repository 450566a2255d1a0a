/*
 * Inspector attribute carrying a lower bound for the marked field.
 */
namespace UnityEngine.PostProcessing
{
	public sealed class MinAttribute : PropertyAttribute
	{
		public readonly float min;

		public MinAttribute(float min)
		{
			this.min = min;
		}
	}
}
