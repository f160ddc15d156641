/*
 * The signed-in user, kept by the session as JSON.
 */
namespace BasicApp.Login.Models
{
    public class User
    {
        public string Name { get; set; }

        public string Cpf { get; set; }

        public string Email { get; set; }
    }
}
