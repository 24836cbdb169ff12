using TsmRTE;

namespace Twins
{
}
