/*
 * Internal contract for an object with a settable success flag.
 */
namespace fensarex.Backup.Interfaces.Interfaces
{
  interface IRunJob
  {
    bool Successfull { get; set; }
  }
}
