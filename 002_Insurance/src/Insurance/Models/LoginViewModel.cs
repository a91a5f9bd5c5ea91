/*
 * Plain data holders: a signed-in user's id, login, key and role name, and a new key with its
 * confirmation for a user id.
 */
namespace Insurance.Models
{
    public class LoginViewModel
    {
        public int idUser { get; set; }
        public string nickNameOrEmail { get; set; }
        public string accessKey { get; set; }
        public string ROL_NAME { get; set; }
    }

    public class LoginViewModelNewUser
    {
        public string idUser { get; set; }
        public string accessKey { get; set; }
        public string accessKeyConfirm { get; set; }
    }
}
