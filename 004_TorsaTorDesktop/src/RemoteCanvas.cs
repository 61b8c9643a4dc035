using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using TorsaTor.Core;

namespace TorsaTor.Desktop;

/// <summary>
/// Consola del técnico: dibuja la última captura del equipo a escala, sin
/// deformarla, y con el control activo traduce ratón y teclado a mensajes
/// <c>input</c> en coordenadas 0..65535 de la pantalla remota.
/// </summary>
public sealed class RemoteCanvas : Control
{
    private Image? frame;
    private bool remoteControl;

    public event Action<WireMessage>? Input;

    public RemoteCanvas()
    {
        SetStyle(ControlStyles.Selectable | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint |
            ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
        BackColor = Color.Black;
        TabStop = true;
    }

    public bool RemoteControl
    {
        get => remoteControl;
        set
        {
            remoteControl = value;
            Cursor = value ? Cursors.Cross : Cursors.Default;
        }
    }

    public void SetRemoteImage(Image image)
    {
        var old = frame;
        frame = image;
        old?.Dispose();
        Invalidate();
    }

    public void ClearFrame()
    {
        var old = frame;
        frame = null;
        old?.Dispose();
        Invalidate();
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        base.OnPaint(e);
        if (frame is null) return;
        e.Graphics.InterpolationMode = InterpolationMode.HighQualityBilinear;
        e.Graphics.DrawImage(frame, ImageArea(frame));
    }

    private Rectangle ImageArea(Image image)
    {
        var scale = Math.Min((double)ClientSize.Width / image.Width, (double)ClientSize.Height / image.Height);
        var width = (int)(image.Width * scale);
        var height = (int)(image.Height * scale);
        return new Rectangle((ClientSize.Width - width) / 2, (ClientSize.Height - height) / 2, width, height);
    }

    protected override void OnMouseMove(MouseEventArgs e)
    {
        base.OnMouseMove(e);
        MoveTo(e.Location);
    }

    protected override void OnMouseDown(MouseEventArgs e)
    {
        base.OnMouseDown(e);
        Focus();
        if (MoveTo(e.Location)) Button(e.Button, "Down");
    }

    protected override void OnMouseUp(MouseEventArgs e)
    {
        base.OnMouseUp(e);
        if (MoveTo(e.Location)) Button(e.Button, "Up");
    }

    protected override bool IsInputKey(Keys keyData) => remoteControl || base.IsInputKey(keyData);

    protected override void OnKeyDown(KeyEventArgs e)
    {
        base.OnKeyDown(e);
        if (Key(e, "keyDown")) e.SuppressKeyPress = true;
    }

    protected override void OnKeyUp(KeyEventArgs e)
    {
        base.OnKeyUp(e);
        Key(e, "keyUp");
    }

    // Sin foco no llegan las liberaciones: el equipo remoto suelta todo.
    protected override void OnLostFocus(EventArgs e)
    {
        base.OnLostFocus(e);
        if (remoteControl) Send("release");
    }

    private bool MoveTo(Point point)
    {
        if (!remoteControl || frame is null) return false;
        var area = ImageArea(frame);
        if (area.Width < 2 || area.Height < 2 || !area.Contains(point)) return false;
        Send("move", (point.X - area.X) * 65535 / (area.Width - 1), (point.Y - area.Y) * 65535 / (area.Height - 1));
        return true;
    }

    private void Button(MouseButtons button, string state)
    {
        if (button == MouseButtons.Left) Send("left" + state);
        else if (button == MouseButtons.Right) Send("right" + state);
    }

    private bool Key(KeyEventArgs e, string action)
    {
        var key = (int)e.KeyCode;
        if (!remoteControl || key is < 8 or > 254) return false;
        Send(action, key: key);
        e.Handled = true;
        return true;
    }

    private void Send(string action, int x = 0, int y = 0, int key = 0) =>
        Input?.Invoke(new WireMessage("input", null, false, x, y, key, action));
}
