/*
 * Holds editable company details as settable strings: name, email, address, post code, city,
 * country and website. IResultData exposes one through _TestCompany.
 */
namespace BelnoRo.Core.Logic
{
    public interface ICompanyInfo
    {
        string CompanyName
        {
            get;
            set;
        }
        string CompanyEmail
        {
            get;
            set;
        }
        string CompanyAdres
        {
            get;
            set;
        }
        string CompanyPostCode
        {
            get;
            set;
        }
        string CompanyCity
        {
            get;
            set;
        }
        string CompanyCountry
        {
            get;
            set;
        }
        string CompanyWebsite
        {
            get;
            set;
        }
    }
}
