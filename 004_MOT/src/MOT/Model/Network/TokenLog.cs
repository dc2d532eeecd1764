/*
 * TokenLog wraps an ITokenLogDt data object and keeps object references to its node, token, parent
 * entry and join entry, next to the ids held in the data object. Each setter updates both the
 * reference and the stored id. The constructor resolves the stored ids once through lookups on the
 * Network.
 */
using MOT.Communication.Datatypes.Networks;

namespace MOT.Model.Network
{
	public class TokenLog
	{
		public Network Network { get; private set; }
		public ITokenLogDt TokenLogDt { get; private set; }
		/// <summary>
		/// Other entries refer to this one by Seq through their parent and join ids. Those ids are
		/// copied when Parent or Join is set, so changing Seq afterwards does not update entries
		/// that already point here.
		/// </summary>
		public int Seq { get {
				return TokenLogDt.Seq;
			}
			set{ 
				TokenLogDt.Seq = value; 
			}
		}
		public bool Deleted { get {
				return TokenLogDt.Deleted;
			}
			set{ TokenLogDt.Deleted = value; }
		}
		Node _Node;
		public Node Node { get {
				return _Node;
			}
			set{ 
				_Node = value;
				TokenLogDt.NodeIndex = value?.Id;
			}
		}
		Token _Token;
		public Token Token { get {
				return _Token;
			}
			set{ 
				_Token = value;
				// The stored token id is the token's N, not its Id.
				TokenLogDt.TokenId = value?.N;
			}
		}
		TokenLog _Parent;
		public TokenLog Parent { get {
				return _Parent;
			}
			set{ 
				_Parent = value;
				TokenLogDt.TokenLogParentId = value?.Seq;
			}
		}
		TokenLog _Join;
		public TokenLog Join { get {
				return _Join;
			}
			set{ 
				_Join = value;
				TokenLogDt.TokenLogJoinId = value?.Seq;
			}
		}
		/// <summary>
		/// The references are resolved only here; later changes to the Network's nodes, tokens or
		/// logs do not refresh them.
		/// </summary>
		public TokenLog(Network network, ITokenLogDt tokenLog)
		{
			this.Network = network;
			this.TokenLogDt = tokenLog;
			_Node = TokenLogDt.NodeIndex.HasValue ? this.Network.GetNode(TokenLogDt.NodeIndex.Value) : null;
			_Token = TokenLogDt.TokenId.HasValue ? this.Network.GetTokenById(TokenLogDt.TokenId.Value) : null;
			_Parent = TokenLogDt.TokenLogParentId.HasValue ? this.Network.GetTokenLog(TokenLogDt.TokenLogParentId.Value) : null;
			_Join = TokenLogDt.TokenLogJoinId.HasValue ? this.Network.GetTokenLog(TokenLogDt.TokenLogJoinId.Value) : null;
		}
	}
}
