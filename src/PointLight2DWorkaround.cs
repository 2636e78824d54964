/*
 * Every frame, also in the editor, reloads the light's texture from LightViewport's current
 * render.
 */
using Godot;

[Tool]
public partial class PointLight2DWorkaround : PointLight2D {
	[Export] public Viewport LightViewport;

	/// <inheritdoc/>
	public override void _Process(double delta) {
		base._Process(delta);
		// Trigger a Texture refresh
		Texture = null;
		Texture = LightViewport.GetTexture();
	}
}
