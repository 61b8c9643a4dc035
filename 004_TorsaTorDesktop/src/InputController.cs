using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using TorsaTor.Core;

namespace TorsaTor.Desktop;

/// <summary>
/// Aplica en este equipo el ratón y el teclado del técnico con SendInput. Recuerda
/// lo que dejó pulsado para soltarlo al terminar la sesión. Fuera de Windows no
/// hay SendInput: lo deja en el registro y la sesión sigue solo con la pantalla.
/// </summary>
public sealed class InputController
{
    private const uint InputMouse = 0, InputKeyboard = 1;
    private const uint MouseMove = 0x0001, MouseLeftDown = 0x0002, MouseLeftUp = 0x0004,
        MouseRightDown = 0x0008, MouseRightUp = 0x0010, MouseAbsolute = 0x8000;
    private const uint KeyUp = 0x0002;
    private readonly HashSet<int> keys = new();
    private bool left, right, unavailable;

    [StructLayout(LayoutKind.Sequential)]
    private struct Input { public uint Type; public InputUnion Data; }

    [StructLayout(LayoutKind.Explicit)]
    private struct InputUnion { [FieldOffset(0)] public MouseInput Mouse; [FieldOffset(0)] public KeyboardInput Keyboard; }

    [StructLayout(LayoutKind.Sequential)]
    private struct MouseInput { public int X, Y; public uint Data, Flags, Time; public IntPtr Extra; }

    [StructLayout(LayoutKind.Sequential)]
    private struct KeyboardInput { public ushort Key, Scan; public uint Flags, Time; public IntPtr Extra; }

    [DllImport("user32.dll", SetLastError = true)]
    private static extern uint SendInput(uint count, Input[] inputs, int size);

    public void Apply(WireMessage message)
    {
        if (!Protocol.ValidInput(message)) return;
        switch (message.Action)
        {
            case "move": Mouse(MouseMove | MouseAbsolute, message.X, message.Y); break;
            case "leftDown": left = true; Mouse(MouseLeftDown); break;
            case "leftUp": left = false; Mouse(MouseLeftUp); break;
            case "rightDown": right = true; Mouse(MouseRightDown); break;
            case "rightUp": right = false; Mouse(MouseRightUp); break;
            case "keyDown": keys.Add(message.Key); Key(message.Key, 0); break;
            case "keyUp": keys.Remove(message.Key); Key(message.Key, KeyUp); break;
            case "release": ReleaseAll(); break;
        }
    }

    public void ReleaseAll()
    {
        foreach (var key in keys) Key(key, KeyUp);
        keys.Clear();
        if (left) Mouse(MouseLeftUp);
        if (right) Mouse(MouseRightUp);
        left = right = false;
    }

    private void Mouse(uint flags, int x = 0, int y = 0) =>
        Send(new Input { Type = InputMouse, Data = new InputUnion { Mouse = new MouseInput { X = x, Y = y, Flags = flags } } });

    private void Key(int key, uint flags) =>
        Send(new Input { Type = InputKeyboard, Data = new InputUnion { Keyboard = new KeyboardInput { Key = (ushort)key, Flags = flags } } });

    private void Send(Input input)
    {
        if (unavailable) return;
        try
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT) throw new PlatformNotSupportedException("no hay SendInput en " + Environment.OSVersion.Platform);
            SendInput(1, new[] { input }, Marshal.SizeOf(typeof(Input)));
        }
        catch (Exception ex) when (ex is PlatformNotSupportedException or DllNotFoundException or EntryPointNotFoundException)
        {
            unavailable = true;
            AgentLog.Write("No se puede aplicar teclado y ratón del técnico en este equipo (" + ex.Message + "); la sesión sigue solo con la pantalla.");
        }
    }
}
