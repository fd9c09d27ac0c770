// Namespaces that files of the game import but that hold no type of their own.

namespace Skill.Framework.Unity { }

namespace Skill.Framework.Messaging { }

namespace Skill.Social { }

namespace Skill.Serialization.Json { }
