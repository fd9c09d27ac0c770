using UnityEngine;
using Skill.Framework.Managers;

/// <summary>
/// 游动的鱼出生器
/// </summary>
public class SwimFishSpawner : BaseSkyLauncher
{
	/// <summary>
	/// 最小Y缩放
	/// </summary>
	public float MinYScale;
	/// <summary>
	/// 最大Y缩放
	/// </summary>
	public float MaxYScale = 0.2f;
	/// <summary>
	/// 最小速度
	/// </summary>
	public float MinSpeed = 0.6f;
	/// <summary>
	/// 最大速度
	/// </summary>
	public float MaxSpeed = 2;

    /// <summary>
    /// 初始化一个创建的物体
    /// </summary>
    /// <param name="spawnObject">构建的物体</param>
    protected override void Initialize(GameObject spawnObject)
    {
        // Objects without SwimFish are left as they are. Others get YScale in [MinYScale,
        // MaxYScale] and speed in [MinSpeed, MaxSpeed].
        SwimFish swimFish = spawnObject.GetComponent<SwimFish>();
        if (swimFish != null)
        {
            swimFish.YScale = Random.Range(MinYScale, MaxYScale);
            swimFish.Speed = Random.Range(MinSpeed, MaxSpeed);
        }
    }
}
