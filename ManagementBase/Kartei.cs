/*
 * Declares the abstract Kartei base and a placeholder subclass with no members.
 */
using PerpetualEngine.Storage;

namespace ManagementBase
{
  public abstract class Kartei
  {
    protected Kartei()
    {
    }
  }

  public class PlatzhalterKartei : Kartei
  {
    public PlatzhalterKartei()
    {

    }
  }
}
