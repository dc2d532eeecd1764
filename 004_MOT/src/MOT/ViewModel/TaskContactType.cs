/*
 * Task contact roles spaced by ten from Customer at 20 to Signer at 140, with None at 0 and
 * Invoice2 at 35 between Invoice and Owner.
 */
namespace MOT.ViewModel
{
    public enum TaskContactType
    {
        None = 0,
        Customer = 20,
        Invoice = 30,
        Invoice2 = 35,
        Owner = 40,
        CareTaker = 50,
        Contact = 60,
        Administration = 70,
        Caller = 80,
        Technical = 90,
        Requestor = 100,
        Financial = 110,
        Neighbour = 120,
        RequestorDeputy = 130,
        Signer = 140
    }
}
