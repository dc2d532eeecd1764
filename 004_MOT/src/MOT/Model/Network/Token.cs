/*
 * Token wraps an ITokenDt data object: its state, N, Rewind flag and node are all stored in that
 * object, with the node kept as a node id and resolved through the Network.
 */
using MOT.Communication.Datatypes.Networks;

namespace MOT.Model.Network
{
	public class Token
	{
		public int Id { get; set; }
		public Network Network { get; private set; }
		public TokenState State { get {
				return (TokenState)TokenDt.State;
			}
			set{ TokenDt.State = value;}
		}
		public int N { get {
				return TokenDt.N;
			}
			private set{ TokenDt.N = value; }
		}
		public bool Rewind { get {
				return TokenDt.Rewind;
			}
			set {
				TokenDt.Rewind = value;
			}
		}
		private ITokenDt TokenDt { get; set; }
		public Node Node {
			get{
				// Reading looks the stored id up in Network.NodeMap; writing stores the node's Id,
				// or null for no node.
				return TokenDt.NodeIndex.HasValue ? Network.NodeMap[TokenDt.NodeIndex.Value] : null;
			}
			set { TokenDt.NodeIndex = value?.Id; }
		}
		/// <summary>
		/// Id is copied once from the data object, so later changes to Id are not written back.
		/// Assigning Node writes the resolved node's Id back into the data object, and stores null
		/// if no node was found.
		/// </summary>
		public Token(Network network, ITokenDt token){
			Id = token.Id;
			this.Network = network;
			TokenDt = token;
			Node = token.NodeIndex.HasValue ? Network.GetNode(token.NodeIndex.Value) : null;
		}

		public override string ToString(){
			// The node name and its dash are left out when the token has no node.
			return "Token" + N + "[" + (Node == null?"":Node.Name + "-") + State + "]";
		}
	}
}
