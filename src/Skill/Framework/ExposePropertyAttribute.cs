using System;

namespace Skill.Framework
{
    /// <summary>
    /// Marks a property to show in the editor's settings window, in order, with a name and
    /// description. Editor metadata only.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ExposePropertyAttribute : Attribute
    {
        public int Order { get; private set; }
        public string Name { get; private set; }
        public string Description { get; private set; }
        public bool RightToLeft { get; set; }
        public bool TextArea { get; set; }
        public float TextAreaHeight { get; set; }
        public bool PasteEnable { get; set; }

        public ExposePropertyAttribute(int order, string name)
            : this(order, name, null)
        {
        }

        public ExposePropertyAttribute(int order, string name, string description)
        {
            Order = order;
            Name = name;
            Description = description;
        }
    }
}
