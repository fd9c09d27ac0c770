/*
 * Marks a scene object by Id for checkpoint saving. Apply flags it as applied and, when its
 * GameObject is active, triggers any ChangeAudio component on it.
 */
using UnityEngine;
using Skill.Framework;
public class SaveObject : StaticBehaviour
{
    public int Id = -1;
    public bool SavePosition = true;
    public bool ReplaceBlock=false;
    public bool IsDeactive { get; set; }
    public bool IsApplied { get; private set; }
    public void Apply()
    {
        this.IsApplied = true;
        if (this.gameObject.activeSelf)
        {
            var changeAudio = this.GetComponent<ChangeAudio>();
            if (changeAudio != null)
                changeAudio.Change();
        }
    }

}
