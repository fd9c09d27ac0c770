/*
 * Holds one game's progress: checkpoint, score, coins, lives, player size, finish state, the level
 * to continue, a version number and an idea-sent flag. It writes these to XML as named elements or
 * to binary as a fixed sequence, and reads them back the same two ways. Score, Coins and Lifes are
 * kept as SafeInt and cross the streams as plain ints through their Value. IsDirty always returns
 * false and SetAsClean does nothing.
 */
using UnityEngine;
using System;
using Skill.Framework.IO;

[System.Serializable]
public class SaveGameData : ISavable
{
	private int _CheckPoint;
	public int CheckPoint
	{
		get
		{
			return _CheckPoint;
		}
		set
		{
			_CheckPoint = value;
		}
	}
	
	
	private SafeInt _Score;
	public SafeInt Score
	{
		get
		{
			return _Score;
		}
		set
		{
			_Score = value;
		}
	}
	
	private SafeInt _Coins;
	public SafeInt Coins
	{
		get
		{
			return _Coins;
		}
		set
		{
			_Coins = value;
		}
	}
	
	private SafeInt _Lifes;
	public SafeInt Lifes
	{
		get
		{
			return _Lifes;
		}
		set
		{
			_Lifes = value;
		}
	}
	
	private int _PlayerSize;
	public int PlayerSize
	{
		get
		{
			return _PlayerSize;
		}
		set
		{
			_PlayerSize = value;
		}
	}
	
	private bool _IsGameFinished;
	public bool IsGameFinished
	{
		get
		{
			return _IsGameFinished;
		}
		set
		{
			_IsGameFinished = value;
		}
	}
	
	private string _ContinueLevel;
	public string ContinueLevel
	{
		get
		{
			return _ContinueLevel;
		}
		set
		{
			_ContinueLevel = value;
		}
	}
	
	private int _Version;
	public int Version
	{
		get
		{
			return _Version;
		}
		set
		{
			_Version = value;
		}
	}
	
	private bool _SentIdea;
	public bool SentIdea
	{
		get
		{
			return _SentIdea;
		}
		set
		{
			_SentIdea = value;
		}
	}
	
	
	public bool IsDirty
	{
        get { return false; }
    }
	
	
	public static SaveGameData CreateSaveGameData()
    {
        return new SaveGameData();
    }

    public void Save(XmlElement e, XmlSaveStream stream)
    {
        XmlElement el;
		
		// Each field becomes its own named child element, and these names must match the cases in
		// the XML Load.
		el = stream.Create("CheckPoint", _CheckPoint);
        e.AppendChild(el);

        el = stream.Create("Score", _Score.Value);
        e.AppendChild(el);

        el = stream.Create("Coins", _Coins.Value);
        e.AppendChild(el);
      
        el = stream.Create("Lifes", _Lifes.Value);
        e.AppendChild(el);

        el = stream.Create("PlayerSize", _PlayerSize);
        e.AppendChild(el);

        el = stream.Create("IsGameFinished", _IsGameFinished);
        e.AppendChild(el);

        el = stream.Create("ContinueLevel", _ContinueLevel);
        e.AppendChild(el);

		
		el = stream.Create("Version", _Version);
        e.AppendChild(el);
		
		el = stream.Create("SentIdea", _SentIdea);
        e.AppendChild(el);
    }

    public void Save(BinarySaveStream stream)
    {
        // The binary form has no names or markers, so these nine writes and the nine reads in the
        // binary Load must keep the same order and types.
        stream.Write(_CheckPoint);
        stream.Write(_Score.Value);
        stream.Write(_Coins.Value);
        stream.Write(_Lifes.Value);
        stream.Write(_PlayerSize);
        stream.Write(_IsGameFinished);
        stream.Write(_ContinueLevel);
		stream.Write(_Version);
		stream.Write(_SentIdea);
    }
    
    
    
    public void Load(XmlElement e, XmlLoadStream stream)
    {
        // Elements are matched by name, so their order in the XML does not matter. Unknown names
        // are skipped, and a missing element leaves its field unchanged; for example, a file
        // without SentIdea keeps the current _SentIdea.
        XmlElement el = e.FirstChild;
        while (el != null)
        {
            switch (el.Name)
            {
            case "CheckPoint":
                _CheckPoint = stream.ReadInt(el);
                break;

            case "Score":
                // The int that is read is assigned straight to the SafeInt field.
                _Score = stream.ReadInt(el);
                break;

            case "Coins":
                _Coins = stream.ReadInt(el);
                break;

            case "Lifes":
                _Lifes = stream.ReadInt(el);
                break;

            case "PlayerSize":
                _PlayerSize = stream.ReadInt(el);
                break;

            case "IsGameFinished":
                _IsGameFinished = stream.ReadBoolean(el);
                break;

            case "ContinueLevel":
                _ContinueLevel = stream.ReadString(el);
                break;

            case "Version":
                _Version = stream.ReadInt(el);
                break;

            case "SentIdea":
                _SentIdea = stream.ReadBoolean(el);
                break;
            }

            el = e.GetNextSibling(el);
        }
    }

    public void Load(BinaryLoadStream stream)
    {
        // The reads follow the write order: CheckPoint, Score, Coins, Lifes, PlayerSize,
        // IsGameFinished, ContinueLevel, Version, SentIdea.
        _CheckPoint = stream.ReadInt();
        _Score = stream.ReadInt();
        _Coins = stream.ReadInt();
        _Lifes = stream.ReadInt();
        _PlayerSize = stream.ReadInt();
        _IsGameFinished = stream.ReadBoolean();
        _ContinueLevel = stream.ReadString();
        _Version = stream.ReadInt();
        _SentIdea = stream.ReadBoolean();
    }

    public void SetAsClean()
    {
    }
}
