/// <summary>
/// Shows or hides the UI's top-left and top-right anchors together according to Enable, then
/// reports Success. The one-argument constructor lets CopyInternal carry Enable over.
/// </summary>
[System.Serializable]
[CategorizeClassAttribute("Micro")]
public class SetUI : BehaviorNode
{
	public bool Enable;

	private bool NextFrameValidation;

	public SetUI()
		: base()
	{
	}

	public SetUI(bool enable)
		: base()
	{
		this.Enable = enable;

	}

	protected override NodeState UpdateInternal()
	{
		UI.Instance.AnchorTopLeft.SetActive(Enable);
		UI.Instance.AnchorTopRight.SetActive(Enable);

		return NodeState.Success;
	}

	protected override BehaviorNode CopyInternal()
	{
		SetUI node = new SetUI(Enable);

		return node;
	}
}
