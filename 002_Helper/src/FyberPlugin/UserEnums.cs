/*
 * Enums for user profile fields: connection, education, ethnicity, gender, marital status and
 * orientation. Each enum is numbered from 0 in declaration order, and member names are lowercase
 * words joined by underscores.
 */
namespace FyberPlugin
{
  public enum UserConnection
  {
    wifi,
    three_g,
  }

  public enum UserEducation
  {
    other,
    none,
    high_school,
    in_college,
    some_college,
    associates,
    bachelors,
    masters,
    doctorate,
  }

  public enum UserEthnicity
  {
    asian,
    black,
    hispanic,
    indian,
    middle_eastern,
    native_american,
    pacific_islander,
    white,
    other,
  }

  public enum UserGender
  {
    male,
    female,
    other,
  }

  public enum UserMaritalStatus
  {
    single,
    relationship,
    married,
    divorced,
    engaged,
  }

  public enum UserSexualOrientation
  {
    straight,
    bisexual,
    gay,
    unknown,
  }
}
