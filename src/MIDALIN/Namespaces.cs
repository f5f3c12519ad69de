// Namespaces that some files import and that hold nothing yet.
namespace MIDALIN.Condition { }
namespace MIDALIN.Gameplay { }
namespace MIDALIN.Extension { }
