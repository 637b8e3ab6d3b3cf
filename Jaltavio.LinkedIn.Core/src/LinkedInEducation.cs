/*
 * Holds one education entry in four settable properties, each reading and writing its own backing
 * field without checks.
 */
using System;

namespace Jaltavio.LinkedIn.Core
{
  public class LinkedInEducation
  {
    private string _schoolName;
    private string _degree;
    /// <summary>
    /// Nullable dates let either date stay unset as null.
    /// </summary>
    private DateTime? _startDate;
    private DateTime? _endDate;

    public string SchoolName
    {
      get => _schoolName;
      set => _schoolName = value;
    }

    public string Degree
    {
      get => _degree;
      set => _degree = value;
    }

    public DateTime? StartDate
    {
      get => _startDate;
      set => _startDate = value;
    }

    public DateTime? EndDate
    {
      get => _endDate;
      set => _endDate = value;
    }
  }
}
