using System.Web;
using System.Web.Security;
using System.ComponentModel.DataAnnotations;
using System.Data.Objects.DataClasses;
using System.Data.Metadata.Edm;

namespace Trellis.Models
{
    #region Models

    /// <summary>
    /// Shared credentials for the account models; both properties are virtual so subclasses can
    /// override validation per form.
    /// </summary>
    public class UserAccountBase
    {
        [Required(ErrorMessage = "Gebruikersnaam is niet ingevuld.")]
        [Display(Name = "Gebruikersnaam")]
        public virtual string UserName { get; set; }

        /// <summary>
        /// A password must be 6 to 128 characters long; subclasses reuse this rule.
        /// </summary>
        [Required(ErrorMessage = "Wachtwoord is niet ingevuld.")]
        [StringLength(128, ErrorMessage = "Wachtwoord moet minimaal 6 karakters lang zijn.", MinimumLength = 6)]
        [DataType(DataType.Password)]
        [Display(Name = "Wachtwoord")]
        public virtual string Password { get; set; }
    }

    public class CreateAccountModel : UserAccountBase
    {
        [Required(ErrorMessage = "Herhaalde wachtwoord is niet ingevuld.")]
        [DataType(DataType.Password)]
        [Display(Name = "Herhaal wachtwoord")]
        [Compare("Password", ErrorMessage = "Het bevestigingswachtwoord is verschillend.")]
        public string ConfirmPassword { get; set; }
    }

    public class LoginModel : UserAccountBase
    {
    }

    /// <summary>
    /// Metadata for the change password model
    /// </summary>
    [MetadataType(typeof(ChangePasswordModelMetadata))]
    public class ChangePasswordModel : UserAccountBase
    {
        /// <summary>
        /// The username always reads as empty here, so AllowEmptyStrings keeps Required from
        /// failing on a form that never asks for it.
        /// </summary>
        [Required(AllowEmptyStrings = true)]
        public override string UserName
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// Repeats the base length rule so the new password gets the same 6 to 128 character limit
        /// as the current one.
        /// </summary>
        [Required(ErrorMessage = "Nieuw wachtwoord is niet ingevuld.")]
        [StringLength(128, ErrorMessage = "Wachtwoord moet minimaal 6 karakters lang zijn.", MinimumLength = 6)]
        [DataType(DataType.Password)]
        [Display(Name = "Nieuw wachtwoord")]
        public string NewPassword { get; set; }
    }

    /// <summary>
    /// A metadata object with properties that mirror those in the change password model. 
    /// Used to attach these meta properties in the Password field
    /// abiding by the Meta Data Class pattern.
    /// </summary>
    internal class ChangePasswordModelMetadata
    {
        /// <summary>
        /// Only relabels the inherited Password as the current password; without this class it
        /// would show the generic label and message.
        /// </summary>
        [Required(ErrorMessage = "Huidig wachtwoord is niet ingevuld.")]
        [Display(Name = "Huidig wachtwoord")]
        public string Password { get; set; }
    }

    /// <summary>
    /// Metadata for the reset user password model
    /// </summary>
    [MetadataType(typeof(ResetUserPasswordModelMetadata))]
    public class ResetUserPasswordModel : UserAccountBase
    {
        /// <summary>
        /// Lets an admin skip the password requirements when resetting another user's password.
        /// </summary>
        [Display(Name = "Wachtwoordvereisten negeren")]
        public bool DisablePasswordRequirements { get; set; }
    }

    /// <summary>
    /// A metadata object with properties that mirror those in the reset user password model. 
    /// Used to attach these meta properties in the Password field
    /// abiding by the Meta Data Class pattern.
    /// </summary>
    internal class ResetUserPasswordModelMetadata
    {
        /// <summary>
        /// Turns the inherited Password into the new password, with its own required message and
        /// the same 6 to 128 length rule.
        /// </summary>
        [Required(ErrorMessage = "Nieuw wachtwoord is niet ingevuld.")]
        [StringLength(128, ErrorMessage = "Wachtwoord moet minimaal 6 karakters lang zijn.", MinimumLength = 6)]
        [DataType(DataType.Password)]
        [Display(Name = "Nieuw wachtwoord")]
        public string Password { get; set; }
    }

    #endregion
}
