/*
 * Holds the screen rectangles for a joystick and two buttons, and writes them to or reads them
 * from XML or binary save streams. IsDirty always returns false and SetAsClean does nothing.
 */
using UnityEngine;
using System;
using Skill.Framework.IO;

[Serializable]
public class InputRects : ISavable
{
	private Rect _JoyStick;
	public Rect JoyStick
	{
		get
		{
			return _JoyStick;
		}
		set
		{
			_JoyStick = value;
		}
	}
	
	
	private Rect _ButtonA;
	public Rect ButtonA
	{
		get
		{
			return _ButtonA;
		}
		set
		{
			_ButtonA = value;
		}
	}
	
	
	private Rect _ButtonB;
	public Rect ButtonB
	{
		get
		{
			return _ButtonB;
		}
		set
		{
			_ButtonB = value;
		}
	}
	
	
	public bool IsDirty
	{
		get
		{
			return false;
		}
    }
	
	
	
	public static InputRects CreateInputRects()
	{
		return new InputRects();
	}
	
	public void Save(XmlElement e, XmlSaveStream stream)
	{
		XmlElement el = stream.Create("JoyStick", _JoyStick);
		e.AppendChild(el);
		el = stream.Create("ButtonA", _ButtonA);
		e.AppendChild(el);
		el = stream.Create("ButtonB", _ButtonB);
		e.AppendChild(el);
	}
	
	public void Save(BinarySaveStream stream)
	{
		// The binary form has no names, so the binary Load must read JoyStick, ButtonA and ButtonB
		// in this same order.
		stream.Write(_JoyStick);
		stream.Write(_ButtonA);
		stream.Write(_ButtonB);
	}
	
	public void Load(XmlElement e, XmlLoadStream stream)
	{
		XmlElement el = e.FirstChild;
		while (el != null)
		{
			// Unknown element names are skipped, and a missing element leaves that rectangle as it
			// was.
			switch (el.Name)
			{
			case "JoyStick":
				_JoyStick = stream.ReadRect(el);
				break;
			case "ButtonA":
				_ButtonA = stream.ReadRect(el);
				break;
			case "ButtonB":
				_ButtonB = stream.ReadRect(el);
				break;
			}
			
			el = e.GetNextSibling(el);
		}
	}
	
	public void Load(BinaryLoadStream stream)
	{
		_JoyStick = stream.ReadRect();
		_ButtonA = stream.ReadRect();
		_ButtonB = stream.ReadRect();
	}
	
	public void SetAsClean()
	{
	}
}
