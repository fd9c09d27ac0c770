namespace Skill.Framework.AI
{
    /// <summary>
    /// Picks one child at random, by the children's Weight, and runs it; a picked child that is
    /// running is resumed until it is done, then the next execution picks again.
    /// </summary>
    public class RandomSelector : Composite
    {
        private int _Selected = -1;

        public RandomSelector(string name) : base(name) { }

        internal override BehaviorResult Execute(BehaviorTree tree, BehaviorParameterCollection parameters)
        {
            if (Count == 0)
                return BehaviorResult.Failure;

            if (_Selected < 0)
                _Selected = Pick();

            BehaviorResult result = ExecuteChild(_Selected, tree);
            if (result != BehaviorResult.Running)
                _Selected = -1;
            return result;
        }

        private int Pick()
        {
            float total = 0;
            for (int i = 0; i < Count; i++)
                total += UnityEngine.Mathf.Max(0, GetChild(i).Weight);

            // With weights 1 and 2, a value below 1 picks the first child, 1 to 3 the second.
            float value = UnityEngine.Random.Range(0f, total);
            for (int i = 0; i < Count; i++)
            {
                float weight = UnityEngine.Mathf.Max(0, GetChild(i).Weight);
                if (value < weight)
                    return i;
                value -= weight;
            }
            return Count - 1;
        }

        internal override void ResetBehavior()
        {
            ResetChild(_Selected);
            _Selected = -1;
        }
    }
}
