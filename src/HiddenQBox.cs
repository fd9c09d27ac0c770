/*
 * On Act, spawns QBoxPrefab at its own position, calls Act on the spawned box's QBox so it reacts
 * at once, and then removes itself. The translucent red cube gizmo and the CopyGizmo command make
 * the box visible only while editing.
 */
using UnityEngine;
using Skill.Framework;
using Skill.Framework.Managers;

public class HiddenQBox : QBox
{
    public GameObject QBoxPrefab;

    void OnDrawGizmos()
    {
        var size = Vector3.one;

        Color c = Color.red;
        c.a = 0.2f;
        Gizmos.color = c;
        Gizmos.DrawCube(transform.position, size);
        c.a = 0.5f;
        Gizmos.color = c;
        Gizmos.DrawWireCube(transform.position, size);
    }

    public override bool Act()
    {
        if (QBoxPrefab != null)
        {
            var go = CacheManager.Spawn(QBoxPrefab, transform.position, QBoxPrefab.transform.rotation);
            if (go != null)
            {
                var qb = go.GetComponent<QBox>();
                if (qb != null)
                    qb.Act();
            }
            DestroySelf();
        }

        return true;
    }

    /// <summary>
    /// Copies the prefab's DrawGizmo settings onto this object, adding the component if absent, so
    /// the scene view shows what this box will become.
    /// </summary>
    [ContextMenu("CopyGizmo")]
    void CopyGizmo()
    {
        if (QBoxPrefab != null)
        {
            var prefabGizmo = QBoxPrefab.GetComponent<DrawGizmo>();
            if (prefabGizmo != null)
            {
                var gizmo = gameObject.GetComponent<DrawGizmo>();
                if (gizmo == null)
                    gizmo = gameObject.AddComponent<DrawGizmo>();
                gizmo.Color = prefabGizmo.Color;
                gizmo.DrawMode = prefabGizmo.DrawMode;
                gizmo.Filename = prefabGizmo.Filename;
                gizmo.Offset = prefabGizmo.Offset;
            }
        }
    }
}
