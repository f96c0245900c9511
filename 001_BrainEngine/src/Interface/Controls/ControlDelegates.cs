namespace BrainEngine.Interface.Controls
{
    public delegate void MouseEventHandler(object sender, MouseEventArgs e);

    public delegate void ComboSelectionEventHandler(object sender, string item);

    public delegate void TextBoxNewTextDelegate(object sender, string text);
}
