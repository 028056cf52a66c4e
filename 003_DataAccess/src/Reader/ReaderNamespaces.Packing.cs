// Namespaces that the packing readers import (using Constants.Constants.Packing;
// using Constants.enums; using DataAccess.Queries; using DataTransfer.Helpers;
// using Domain.DataTransfer.DTO; using Domain.ENUM;) and from which they use nothing. They are
// declared here, in the assembly of those readers, so the imports resolve; no type is needed.
namespace Constants.Constants.Packing
{
}

namespace Constants.enums
{
}

namespace DataAccess.Queries
{
}

namespace DataTransfer.Helpers
{
}

namespace Domain.DataTransfer.DTO
{
}

namespace Domain.ENUM
{
}
