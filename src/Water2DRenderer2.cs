/// <summary>
/// A Water2DRenderer whose transform may be the left end of the bottom edge instead of its centre.
/// </summary>
public class Water2DRenderer2 : Water2DRenderer
{
    public bool LeftPivot;

    protected override float Left
    {
        get { return LeftPivot ? transform.position.x : base.Left; }
    }
}
