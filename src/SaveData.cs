/*
 * Stores the profile list and the active profile index, and saves or loads them as the XML
 * elements "API" and "Ps", or as a binary int followed by the profile array. Its dirty state
 * combines its own flag with each profile's flag. Both loads end in SetAsClean, so freshly read
 * data does not count as changed.
 */
using UnityEngine;
using Skill.Framework;
using Skill.Framework.IO;
using System;

[Serializable]
public class SaveData : ISavable, ISaveData
{
	private bool 	_IsDirty;

	private int 	_ActiveProfileIndex;
	private Profile[] 	_Profiles;


	public SaveData()
	{
		
	}


	public IProfile[] GetProfiles()
	{
		return Profiles;
	}
	
	public void AddProfile(IProfile profile)
	{
		// The cast throws for an IProfile that is not a Profile.
		if (Profiles == null) 
			_Profiles = new Profile[] { (Profile)profile };
		else
			ArrayUtil.Add<Profile>(ref _Profiles, (Profile)profile);
	}
	
	public void RemoveAllProfiles()
	{
		// A new empty array always differs from the old reference, so this marks the data dirty.
		Profiles = new Profile[0];
	}
	
	public void ReplaceProfile(int index, IProfile newProfile)
	{
		if (newProfile is Profile)
		{
			// The index must lie within the current array, or the assignment throws.
			_Profiles[index] = (Profile)newProfile;
		}
		else
		{
			Debug.LogError("Invalid profile to replace");
		}
	}
	
	
	public bool IsDirty
	{
		get
		{
			if (_IsDirty)
				return true;
			
			// Null profiles are skipped, and a single dirty profile makes the whole save dirty.
			if (_Profiles != null)
			{
				for (int i = 0; i < _Profiles.Length; i++)
				{
					if (_Profiles[i] != null)
					{
						if (_Profiles[i].IsDirty)
							return true;
					}
				}
			}
			
			return _IsDirty;
		}
	}




	public int ActiveProfileIndex
	{
		get { return _ActiveProfileIndex; }
		set
		{
			if (_ActiveProfileIndex != value)
			{
				_ActiveProfileIndex = value;
				_IsDirty = true;
			}
		}
	}
	public Profile[] Profiles
	{
		get { return _Profiles; }
		set
		{
			// Only a different array reference counts as a change; editing elements of the same
			// array does not set the flag.
			if (_Profiles != value)
			{
				_Profiles = value;
				_IsDirty = true;
			}
		}
	}
	

	public void SetAsClean()
	{
		_IsDirty = false;
		
		if (_Profiles != null)
		{
			for (int i = 0; i < _Profiles.Length; i++)
			{
				if (_Profiles[i] != null)
				{
					_Profiles[i].SetAsClean();
				}
			}
		}
	}

	public static SaveData CreateSaveData()
	{
		return new SaveData();
	}
	
	public void Save(XmlElement e, XmlSaveStream stream)
	{
		XmlElement el = stream.Create("API", _ActiveProfileIndex);
		e.AppendChild(el);
		el = stream.Create<Profile>("Ps", _Profiles);
		e.AppendChild(el);
	}
	
	public void Save(BinarySaveStream stream)
	{
		stream.Write(_ActiveProfileIndex);
		stream.Write<Profile>(_Profiles);
	}
	
	public void Load(XmlElement e, XmlLoadStream stream)
	{
		XmlElement el = e.FirstChild;
		while (el != null)
		{
			switch (el.Name)
			{
			case "API":
				_ActiveProfileIndex = stream.ReadInt(el);
				break;
			case "Ps":
				_Profiles = stream.ReadSavableArray<Profile>(el, Profile.CreateProfile);
				break;
			}
			
			el = e.GetNextSibling(el);
		}
		
		SetAsClean();
	}
	
	public void Load(BinaryLoadStream stream)
	{
		_ActiveProfileIndex = stream.ReadInt();
		_Profiles = stream.ReadSavableArray<Profile>(Profile.CreateProfile);
		SetAsClean();
	}
}
