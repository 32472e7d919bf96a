/*
 * Holds the state of a customer registration form as a bindable model. Each validated text field's
 * setter stores the new value, marks the field touched and raises change notifications. A matching
 * IsXNotValid getter validates on every read and writes a localized message into the field's error
 * property as a side effect. Fields are not flagged until first edited, so an empty form shows no
 * errors. A server-side rejection is reported by setting a field's ServerError flag and then its
 * error text, which keeps the field invalid until the next edit. IsAllTextFieldDataValid forces
 * all validated fields to be checked at once.
 */
using System.ComponentModel;
using System.Net.Mail;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;

namespace Framework.UI.Admin.TELDEVEL
{
  public class UserData : INotifyPropertyChanged
  {
    /// <summary>
    /// Each validated field keeps four values: the text, a touched flag that stays false until the
    /// setter first sees a different value, the last error message (null until a check fails), and
    /// a flag that callers set when the server rejected the value. The same pattern repeats for
    /// size, first and last name, email, city and postal code.
    /// </summary>
    private string m_companyName = string.Empty;     
    private bool m_companyNameTouched = false;       
    private string m_companyNameError = null;        
    private bool m_companyNameServerError = false;   

    /// <summary>
    /// Industry and type of production have no touched flag or validation; their setters only store
    /// the value and notify.
    /// </summary>
    private string m_companyIndustry = string.Empty;
    private string m_companyTypeOfProduction = string.Empty;

    private string m_companySizeStr = string.Empty;  
    private bool m_companySizeTouched = false;       
    private string m_companySizeStrError = null;     
    private bool m_companySizeStrServerError = false; 

    private string m_customerFirstName = string.Empty; 
    private bool m_customerFirstNameTouched = false;   
    private string m_customerFirstNameError = null;    
    private bool m_customerFirstNameServerError = false; 

    private string m_customerLastName = string.Empty;  
    private bool m_customerLastNameTouched = false;    
    private string m_customerLastNameError = null;     
    private bool m_customerLastNameServerError = false; 

    private string m_customerEmail = string.Empty;     
    private bool m_customerEmailTouched = false;       
    private string m_customerEmailError = null;        
    private bool m_customerEmailServerError = false; 

    private string m_userCity = string.Empty;          
    private bool m_userCityTouched = false;            
    private string m_userCityError = null;             
    private bool m_userCityServerError = false; 

    private string m_userPostalCode = string.Empty;    
    private bool m_userPostalCodeTouched = false;      
    private string m_userPostalCodeError = null;       
    private bool m_userPostalCodeServerError = false; 

    /// <summary>
    /// State/region and country code are likewise stored without validation.
    /// </summary>
    private string m_userStateRegion = string.Empty;
    private string m_userCountryIsoCode = string.Empty;

    /// <summary>
    /// Checkbox flags are only stored and announced; IsAllTextFieldDataValid checks none of them.
    /// </summary>
    private bool m_isUserReseller = false;
    private bool m_isMarketingOptIn = false;
    private bool m_isEULA = false;
    private bool m_isToc = false;

    /// <summary>
    /// Set through their public setters like the flags, with no validation and no part in the form
    /// check.
    /// </summary>
    private string m_confirmationToken = string.Empty;
    private string m_serialKey = string.Empty;

    public event PropertyChangedEventHandler PropertyChanged;

    #region Company Name

    public string CompanyNameError
    {
      get { return m_companyNameError; }
      // IsCompanyNameNotValid is re-announced only when the server-error flag is already set. A
      // caller reporting a server rejection must therefore set CompanyNameServerError first and
      // the message second. Otherwise the view receives the new text but does not re-read
      // validity.
      set
      {
        m_companyNameError = value;
        NotifyPropertyChanged(nameof(CompanyNameError));
        if (m_companyNameServerError == true)
        {
          NotifyPropertyChanged(nameof(IsCompanyNameNotValid));
        }
      }
    }
    public bool IsCompanyNameNotValid
    {
      // Checks run in a fixed order and stop at the first failure: untouched, null or empty,
      // character set, then the server flag. A local failure overwrites CompanyNameError during
      // the read. A false result leaves the previous message in place. Example: "Acme!" fails the
      // character check because '!' is not allowed, while "Acme" with the server flag set returns
      // true without touching the message.
      get
      {
        if (m_companyNameTouched == false)
        {
          return false;
        }
        if (string.IsNullOrEmpty(m_companyName) == true)
        {
          CompanyNameError = Localization.Strings.CompanyNamefieldCantBeEmpty;
          return true;
        }
        if (NotValidCompanyName(m_companyName) == true)
        {
          CompanyNameError = Localization.Strings.ThisInputFieldContainsRestrictedCharacters;
          return true;
        }
        // Reached only when the text itself passes, so a server-reported message stays in effect
        // until an edit clears this flag.
        if (m_companyNameServerError == true)
        {
          return true;
        }
        return false;
      }
    }

    public string CompanyName
    {
      get { return m_companyName; }
      set 
      {
        // Assigning the current value returns early, so setting an empty string on a fresh form
        // neither marks the field touched nor raises events.
        if(m_companyName == value)
        {
          return;
        }
        m_companyNameTouched = true;
        m_companyName = value;
        // A new value discards any earlier server rejection, and the validity notification that
        // follows re-reads the getter against the text just stored.
        m_companyNameServerError = false;
        NotifyPropertyChanged(nameof(IsCompanyNameNotValid));
        NotifyPropertyChanged(nameof(CompanyName));
      }
    }

    public bool CompanyNameServerError
    {
      get { return m_companyNameServerError; }
      // Raises no notification itself; see CompanyNameError for the order callers need.
      set
      {
        m_companyNameServerError = value;
      }
    }

    #endregion

    #region Company Industry

    public string CompanyIndustry
    {
      get { return m_companyIndustry; }
      set
      {
        if (m_companyIndustry == value)
        {
          return;
        }
        m_companyIndustry = value;
        NotifyPropertyChanged(nameof(CompanyIndustry));
      }
    }

    #endregion

    #region Company Type of Production

    public string CompanyTypeOfProduction
    {
      get { return m_companyTypeOfProduction; }
      set
      {
        if (m_companyTypeOfProduction == value)
        {
          return;
        }
        m_companyTypeOfProduction = value;
        NotifyPropertyChanged(nameof(CompanyTypeOfProduction));
      }
    }

    #endregion

    #region Company Size

    public string CompanySizeStrError
    {
      get { return m_companySizeStrError; }
      // Same order rule as the company name: set CompanySizeStrServerError before the message, or
      // the validity change is not announced.
      set
      {
        m_companySizeStrError = value;
        NotifyPropertyChanged(nameof(CompanySizeStrError));
        if (m_companySizeStrServerError == true)
        {
          NotifyPropertyChanged(nameof(IsCompanySizeStrNotValid));
        }
      }
    }

    public bool CompanySizeStrServerError
    {
      get { return m_companySizeStrServerError; }
      set
      {
        m_companySizeStrServerError = value;
      }
    }

    public bool IsCompanySizeStrNotValid
    {
      get
      {
        if (m_companySizeTouched == false)
        {
          return false;
        }
        if (string.IsNullOrEmpty(CompanySizeStr) == true)
        {
          CompanySizeStrError = Localization.Strings.CompanySizeFieldCantBeEmpty;
          return true;
        }
        // The text must parse as a positive int. "0", "-3", "12.5" and values above int.MaxValue
        // all fail here, while "25" moves on to the server-flag check.
        int sizeInt = 0;
        if (int.TryParse(CompanySizeStr, out sizeInt) == false || sizeInt <= 0)
        {
          CompanySizeStrError = Localization.Strings.InvalidValueInTheCompanySizeField;
          return true;
        }
        if (m_companySizeStrServerError == true)
        {
          return true;
        }
        return false;
      }
    }

    public string CompanySizeStr
    {
      get { return m_companySizeStr; }
      set 
      {
        if (m_companySizeStr == value)
        {
          return;
        }
        m_companySizeTouched = true;
        m_companySizeStr = value;
        m_companySizeStrServerError = false;
        NotifyPropertyChanged(nameof(IsCompanySizeStrNotValid));
        NotifyPropertyChanged(nameof(CompanySizeStr));
      }
    }

    /// <summary>
    /// Numeric view of CompanySizeStr. Any text that int.TryParse rejects, including empty, yields
    /// 0, so 0 also means there is no usable value. "-4" comes back as -4, because only
    /// IsCompanySizeStrNotValid enforces the positive range.
    /// </summary>
    public int CompanySize
    {
      get
      {
        int result = 0;
        if (int.TryParse(CompanySizeStr, out result) == true)
        {
          return result;
        }
        return 0;
      }
    }

    #endregion

    #region Customer First Name

    public string CustomerFirstNameError
    {
      get { return m_customerFirstNameError; }
      set
      {
        m_customerFirstNameError = value;
        NotifyPropertyChanged(nameof(CustomerFirstNameError));
        if(m_customerFirstNameServerError == true)
        {
          NotifyPropertyChanged(nameof(IsCustomerFirstNameNotValid));
        }
      }
    }

    public bool CustomerFirstNameServerError
    {
      get { return m_customerFirstNameServerError; }
      set
      {
        m_customerFirstNameServerError = value;
      }
    }

    public bool IsCustomerFirstNameNotValid
    {
      get 
      {
        if(m_customerFirstNameTouched == false)
        {
          return false;
        }
        if (string.IsNullOrEmpty(m_customerFirstName) == true)
        {
          CustomerFirstNameError = Localization.Strings.FirstNameFieldCantBeEmpty;
          return true;
        }
        // First names use the letter-only set from NotValidFirstLastName, so "Anne-Marie" passes
        // and "R2" fails.
        if (NotValidFirstLastName(m_customerFirstName) == true)
        {
          CustomerFirstNameError = Localization.Strings.ThisInputFieldContainsRestrictedCharacters;
          return true;
        }
        if (m_customerFirstNameServerError == true)
        {
          return true;
        }
        return false;
      }
    }

    public string CustomerFirstName
    {
      get { return m_customerFirstName; }
      set 
      {
        if (m_customerFirstName == value)
        {
          return;
        }
        m_customerFirstNameTouched = true;
        m_customerFirstName = value;
        m_customerFirstNameServerError = false;
        NotifyPropertyChanged(nameof(IsCustomerFirstNameNotValid));
        NotifyPropertyChanged(nameof(CustomerFirstName));
      }
    }

    #endregion

    #region Customer Last Name

    /// <summary>
    /// Mirrors IsCustomerFirstNameNotValid with the last-name message, fields and the same
    /// character rule.
    /// </summary>
    public bool IsCustomerLastNameNotValid
    {
      get
      {
        if (m_customerLastNameTouched == false)
        {
          return false;
        }
        if (string.IsNullOrEmpty(m_customerLastName) == true)
        {
          CustomerLastNameError = Localization.Strings.LastNameFieldCantBeEmpty;
          return true;
        }
        if (NotValidFirstLastName(m_customerLastName) == true)
        {
          CustomerLastNameError = Localization.Strings.ThisInputFieldContainsRestrictedCharacters;
          return true;
        }
        if (m_customerLastNameServerError == true)
        {
          return true;
        }
        return false;
      }
    }

    public string CustomerLastNameError
    {
      get { return m_customerLastNameError; }
      set
      {
        m_customerLastNameError = value;
        NotifyPropertyChanged(nameof(CustomerLastNameError));
        // As with the other fields, the server flag must be set before this message for validity
        // to be re-announced.
        if (m_customerLastNameServerError == true)
        {
          NotifyPropertyChanged(nameof(IsCustomerLastNameNotValid));
        }
      }
    }

    public bool CustomerLastNameServerError
    {
      get { return m_customerLastNameServerError; }
      set
      {
        m_customerLastNameServerError = value;
      }
    }

    public string CustomerLastName
    {
      get { return m_customerLastName; }
      set 
      {
        if (m_customerLastName == value)
        {
          return;
        }
        m_customerLastNameTouched = true;
        m_customerLastName = value;
        m_customerLastNameServerError = false;
        NotifyPropertyChanged(nameof(IsCustomerLastNameNotValid));
        NotifyPropertyChanged(nameof(CustomerLastName));
      }
    }

    #endregion

    #region Customer Email

    public string CustomerEmailError
    {
      get { return m_customerEmailError; }
      set
      {
        m_customerEmailError = value;
        NotifyPropertyChanged(nameof(CustomerEmailError));
        if (m_customerEmailServerError == true)
        {
          NotifyPropertyChanged(nameof(IsCustomerEmailNotValid));
        }
      }
    }

    public bool IsCustomerEmailNotValid
    {
      get
      {
        if (m_customerEmailTouched == false)
        {
          return false;
        }
        if (string.IsNullOrEmpty(m_customerEmail) == true)
        {
          CustomerEmailError = Localization.Strings.EmailFieldCantBeEmpty;
          return true;
        }

        // IsValidEmail is reached only with non-empty text, which matters because Regex.IsMatch
        // throws on null.
        if (IsValidEmail(m_customerEmail) == false)
        {
          CustomerEmailError = Localization.Strings.EmailAddressHasAnInvalidFormat;
          return true;
        }
        if (m_customerEmailServerError == true)
        {
          return true;
        }
        return false;
      }
    }

    public bool CustomerEmailServerError
    {
      get { return m_customerEmailServerError; }
      set
      {
        m_customerEmailServerError = value;
      }
    }

    public string CustomerEmail
    {
      get { return m_customerEmail; }
      set 
      {
        if (m_customerEmail == value)
        {
          return;
        }
        m_customerEmailTouched = true;
        m_customerEmail = value;
        m_customerEmailServerError = false;
        NotifyPropertyChanged(nameof(IsCustomerEmailNotValid));
        NotifyPropertyChanged(nameof(CustomerEmail));
      }
    }

    #endregion

    #region User City

    public string UserCityError
    {
      get { return m_userCityError; }
      set
      {
        m_userCityError = value;
        NotifyPropertyChanged(nameof(UserCityError));
        if (m_userCityServerError == true)
        {
          NotifyPropertyChanged(nameof(IsUserCityNotValid));
        }
      }
    }
    
    public bool UserCityServerError
    {
      get { return m_userCityServerError; }
      set
      {
        m_userCityServerError = value;
      }
    }

    public bool IsUserCityNotValid
    {
      get
      {
        if (m_userCityTouched == false)
        {
          return false;
        }
        if (string.IsNullOrEmpty(m_userCity) == true)
        {
          UserCityError = Localization.Strings.CityFieldCantBeEmpty;
          return true;
        }
        // City reuses the name rule, so any city text containing digits gets the
        // restricted-characters message.
        if (NotValidFirstLastName(m_userCity) == true)
        {
          UserCityError = Localization.Strings.ThisInputFieldContainsRestrictedCharacters;
          return true;
        }
        if (m_userCityServerError == true)
        {
          return true;
        }
        return false;
      }
    }

    public string UserCity
    {
      get { return m_userCity; }
      set
      {
        if (m_userCity == value)
        {
          return;
        }
        m_userCityTouched = true;
        m_userCity = value;
        m_userCityServerError = false;
        NotifyPropertyChanged(nameof(IsUserCityNotValid));
        NotifyPropertyChanged(nameof(UserCity));
      }
    }

    #endregion

    #region User Postal Code

    public string UserPostalCodeError
    {
      get { return m_userPostalCodeError; }
      set
      {
        m_userPostalCodeError = value;
        NotifyPropertyChanged(nameof(UserPostalCodeError));
        if (m_userPostalCodeServerError == true)
        {
          NotifyPropertyChanged(nameof(IsUserPostalCodeNotValid));
        }
      }
    }

    public bool UserPostalCodeServerError
    {
      get { return m_userPostalCodeServerError; }
      set
      {
        m_userPostalCodeServerError = value;
      }
    }

    public bool IsUserPostalCodeNotValid
    {
      get
      {
        if (m_userPostalCodeTouched == false)
        {
          return false;
        }
        if (string.IsNullOrEmpty(m_userPostalCode) == true)
        {
          UserPostalCodeError = Localization.Strings.ZIPPostcodeFieldCantBeEmpty;
          return true;
        }
        // Any pattern failure, including wrong length, gets the restricted-characters message
        // rather than a length-specific one.
        if (NotValidPostalCode(m_userPostalCode) == true)
        {
          UserPostalCodeError = Localization.Strings.ThisInputFieldContainsRestrictedCharacters;
          return true;
        }
        if (m_userPostalCodeServerError == true)
        {
          return true;
        }
        return false;
      }
    }

    public string UserPostalCode
    {
      get { return m_userPostalCode; }
      set
      {
        if (m_userPostalCode == value)
        {
          return;
        }
        // The text is stored as typed, with no trimming or case change, so lowercase input stays
        // invalid under the uppercase-only pattern.
        m_userPostalCodeTouched = true;
        m_userPostalCode = value;
        m_userPostalCodeServerError = false;
        NotifyPropertyChanged(nameof(IsUserPostalCodeNotValid));
        NotifyPropertyChanged(nameof(UserPostalCode));
      }
    }

    #endregion

    #region User State Region

    public string UserStateRegion
    {
      get { return m_userStateRegion; }
      set
      {
        if (m_userStateRegion == value)
        {
          return;
        }
        m_userStateRegion = value;
        NotifyPropertyChanged(nameof(UserStateRegion));
      }
    }

    #endregion

    #region User Country Iso Code

    public string UserCountryIsoCode
    {
      get { return m_userCountryIsoCode; }
      set
      {
        if (m_userCountryIsoCode == value)
        {
          return;
        }
        m_userCountryIsoCode = value;
        NotifyPropertyChanged(nameof(UserCountryIsoCode));
      }
    }

    #endregion

    #region Flags

    public bool IsUserReseller
    {
      get { return m_isUserReseller; }
      set
      {
        if (m_isUserReseller == value)
        {
          return;
        }
        m_isUserReseller = value;
        NotifyPropertyChanged(nameof(IsUserReseller));
      }
    }

    public bool IsMarketingOptIn
    {
      get { return m_isMarketingOptIn; }
      set
      {
        if (m_isMarketingOptIn == value)
        {
          return;
        }
        m_isMarketingOptIn = value;
        NotifyPropertyChanged(nameof(IsMarketingOptIn));
      }
    }

    public bool IsEULA
    {
      get { return m_isEULA; }
      set
      {
        if (m_isEULA == value)
        {
          return;
        }
        m_isEULA = value;
        NotifyPropertyChanged(nameof(IsEULA));
      }
    }

    public bool IsToc
    {
      get { return m_isToc; }
      set
      {
        if (m_isToc == value)
        {
          return;
        }
        m_isToc = value;
        NotifyPropertyChanged(nameof(IsToc));
      }
    }

    #endregion 

    #region Response Strings

    public string ConfirmationToken
    {
      get { return m_confirmationToken; }
      set
      {
        if (m_confirmationToken == value)
        {
          return;
        }
        m_confirmationToken = value;
        NotifyPropertyChanged(nameof(ConfirmationToken));
      }
    }

    public string SerialKey
    {
      get { return m_serialKey; }
      set
      {
        if (m_serialKey == value)
        {
          return;
        }
        m_serialKey = value;
        NotifyPropertyChanged(nameof(SerialKey));
      }
    }

    #endregion 

    #region Other

    /// <summary>
    /// Every call in this class passes the property name explicitly; CallerMemberName fills it only
    /// when a caller omits it. With no subscribers the event is null and nothing is raised.
    /// </summary>
    protected void NotifyPropertyChanged([CallerMemberName] string property = null)
    {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
    }

    /// <summary>
    /// Both tests must pass. The pattern needs one or more allowed local-part characters, a single
    /// @, and dot-separated domain labels of letters, digits and hyphens; no top-level domain is
    /// required. Only then does MailAddress.TryCreate apply the framework's own parsing. "a b@c"
    /// fails the pattern because of the space.
    /// </summary>
    public static bool IsValidEmail(string email)
    {
      const string emailSubCharacterGroup = @"[a-zA-Z0-9.!#$%&'*+/=?^_`{|}~-]";
      const string emailMainPattern = $@"^{emailSubCharacterGroup}+@[a-zA-Z0-9-]+(?:\.[a-zA-Z0-9-]+)*$";
      
      return Regex.IsMatch(email, emailMainPattern) && MailAddress.TryCreate(email, out _);
    }

    /// <summary>
    /// Returns true when the text is not made up entirely of allowed characters. Allowed are ASCII
    /// letters and digits, whitespace, - &amp; ( ) / . , ' and the Latin letters from U+00C0 to
    /// U+024F. "Café &amp; Co." is allowed and "Acme!" is not. An empty string also counts as
    /// invalid, since + needs at least one character.
    /// </summary>
    public static bool NotValidCompanyName(string str)
    {
      var regEx = new System.Text.RegularExpressions.Regex(@"^[A-Za-z0-9\s\-\&\(\)\/\.\,\u00C0-\u024F\']+$");
      return regEx.IsMatch(str) == false;
    }

    /// <summary>
    /// Same character set as the company name without digits; also used for the city field.
    /// </summary>
    public static bool NotValidFirstLastName(string str)
    {
      var regEx = new System.Text.RegularExpressions.Regex(@"^[A-Za-z\s\-\&\(\)\/\.\,\u00C0-\u024F\']+$");
      return regEx.IsMatch(str) == false;
    }

    /// <summary>
    /// Only uppercase letters, digits, spaces and hyphens, 3 to 10 characters in total. "12345" and
    /// "AB1 2CD" pass, while "ab1 2cd" and "12" fail.
    /// </summary>
    public static bool NotValidPostalCode(string str)
    {
      var regEx = new System.Text.RegularExpressions.Regex(@"^[A-Z0-9 \-]{3,10}$");
      return regEx.IsMatch(str) == false;
    }

    /// <summary>
    /// Sets the touched flag of all seven validated text fields and announces their validity, so
    /// bound views show errors even for fields never edited. It then reads the checks in the order
    /// listed. The &amp;&amp; chain stops at the first invalid field, so later getters are not
    /// re-read by the return itself. Touched flags are not reset here, so the fields stay validated
    /// on every later edit.
    /// </summary>
    public bool IsAllTextFieldDataValid()
    {
      m_companyNameTouched = true;
      NotifyPropertyChanged(nameof(IsCompanyNameNotValid));

      m_companySizeTouched = true;
      NotifyPropertyChanged(nameof(IsCompanySizeStrNotValid));

      m_customerFirstNameTouched = true;
      NotifyPropertyChanged(nameof(IsCustomerFirstNameNotValid));

      m_customerLastNameTouched = true;
      NotifyPropertyChanged(nameof(IsCustomerLastNameNotValid));

      m_userCityTouched = true;
      NotifyPropertyChanged(nameof(IsUserCityNotValid));

      m_userPostalCodeTouched = true;
      NotifyPropertyChanged(nameof(IsUserPostalCodeNotValid));

      m_customerEmailTouched = true;
      NotifyPropertyChanged(nameof(IsCustomerEmailNotValid));

      return (IsCompanyNameNotValid == false
        && IsCompanySizeStrNotValid == false
        && IsCustomerFirstNameNotValid == false
        && IsCustomerLastNameNotValid == false
        && IsUserCityNotValid == false
        && IsUserPostalCodeNotValid == false
        && IsCustomerEmailNotValid == false);
    }

    #endregion 
  }
}
