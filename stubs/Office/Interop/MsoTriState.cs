// Stand-in for the Office core library's MsoTriState enumeration (office.dll), as the add-ins call it.
namespace Microsoft.Office.Core
{
  public enum MsoTriState
  {
    msoTrue = -1,
    msoFalse = 0
  }
}
