/*
 * Holds two shared static read-only strings, a password and a salt.
 */
namespace Velvenor.ZenveVik.Licensing.Common
{
  public class Const
  {
    public static readonly string Pw = "PASSWORD_PLACEHOLDER";
    public static readonly string Salt = "SALT_PLACEHOLDER";
  }
}
