using System;

namespace Jaltavio.LinkedIn.Core
{
  public class LinkedInEducation
  {
    private string _schoolName;
    private string _degree;
    /// <summary>
    /// Null means no date was given; setters store values unchecked, so EndDate may precede
    /// StartDate.
    /// </summary>
    private DateTime? _StartDate;
    private DateTime? _EndDate;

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
      get => _StartDate;
      set => _StartDate = value;
    }

    public DateTime? EndDate
    {
      get => _EndDate;
      set => _EndDate = value;
    }
  }
}
