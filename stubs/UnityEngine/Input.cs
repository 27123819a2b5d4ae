// Stand-in for the game engine's API: keyboard and mouse input, fed by the host (StandIn).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Imitates the engine's key, button and axis queries from key sets the host fills, with button
	/// and axis names fixed in code rather than read from input settings.
	/// </summary>
	public enum KeyCode
	{
		None, Backspace, Tab, Return, Escape, Space, BackQuote,
		Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow, DownArrow, RightArrow, LeftArrow, LeftShift, RightShift, LeftControl, RightControl,
		Mouse0, Mouse1, Mouse2
	}

	public static class Input
	{
		internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
		internal static readonly List<(KeyCode key, bool down, bool tap)> queued = new List<(KeyCode, bool, bool)>();
		static HashSet<KeyCode> down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>(), taps = new HashSet<KeyCode>();
		internal static Vector3 mouse, lastMouse;
		static Vector2 mouseDelta;
		static bool axesReset;

		internal static void Reset()
		{
			held.Clear();
			queued.Clear();
			down.Clear();
			up.Clear();
			taps.Clear();
			mouse = lastMouse = Vector3.zero;
		}

		/// <summary>Applies the input queued for this frame; a tapped key is released on the next.</summary>
		internal static void BeginFrame()
		{
			down.Clear();
			up.Clear();
			foreach (var k in taps) if (held.Remove(k)) up.Add(k);
			taps.Clear();
			foreach (var (key, press, tap) in queued)
			{
				if (tap) taps.Add(key);
				if (press && held.Add(key)) down.Add(key);
				if (!press && held.Remove(key)) up.Add(key);
			}
			queued.Clear();
			mouseDelta = new Vector2(mouse.x - lastMouse.x, mouse.y - lastMouse.y);
			lastMouse = mouse;
			axesReset = false;
		}

		internal static void Queue(KeyCode key, bool press, bool tap) => queued.Add((key, press, tap));

		internal static KeyCode? FirstDown => down.Count > 0 ? down.First() : (KeyCode?)null;

		static KeyCode[] Button(string name) => name switch
		{
			"Fire1" => new[] { KeyCode.Mouse0, KeyCode.LeftControl },
			"Jump" => new[] { KeyCode.Space },
			"Run" => new[] { KeyCode.LeftShift },
			_ => throw new ArgumentException("Input Button " + name + " is not setup.")
		};

		public static Vector3 mousePosition => mouse;
		public static bool anyKeyDown => down.Count > 0;

		public static bool GetMouseButton(int button) => held.Contains(KeyCode.Mouse0 + button);
		public static bool GetKeyDown(KeyCode key) => down.Contains(key);
		public static bool GetKeyDown(string name) => down.Any(k => k.ToString().Equals(name, StringComparison.OrdinalIgnoreCase));
		public static bool GetButton(string name) => Button(name).Any(held.Contains);
		public static bool GetButtonDown(string name) => Button(name).Any(down.Contains);
		public static bool GetButtonUp(string name) => Button(name).Any(up.Contains) && !GetButton(name);

		public static float GetAxisRaw(string name)
		{
			if (axesReset) return 0;
			float Pair(KeyCode neg, KeyCode neg2, KeyCode pos, KeyCode pos2) =>
				(held.Contains(pos) || held.Contains(pos2) ? 1 : 0) - (held.Contains(neg) || held.Contains(neg2) ? 1 : 0);
			return name switch
			{
				"Horizontal" => Pair(KeyCode.A, KeyCode.LeftArrow, KeyCode.D, KeyCode.RightArrow),
				"Vertical" => Pair(KeyCode.S, KeyCode.DownArrow, KeyCode.W, KeyCode.UpArrow),
				"Mouse X" => mouseDelta.x * 0.1f,
				"Mouse Y" => mouseDelta.y * 0.1f,
				_ => throw new ArgumentException("Input Axis " + name + " is not setup.")
			};
		}
		/// <summary>
		/// GetAxis gives the raw value here, jumping straight between -1, 0 and 1, where the engine
		/// smooths keyboard axes toward their target.
		/// </summary>
		public static float GetAxis(string name) => GetAxisRaw(name);

		public static void ResetInputAxes() => axesReset = true;
	}
}
