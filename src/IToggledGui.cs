/// <summary>
/// Contract for a GUI block that can be shown, hidden, enabled and scaled as one.
/// </summary>
public interface IToggledGui
{
	void SetVisible(bool state);
	bool IsVisible();
	void SetEnable(bool state);
	void Resize(float size);
}
