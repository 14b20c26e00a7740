/*
 * Bundles a user's login entries, currency-change history and purchases for transfer. Serialize
 * writes the three lists in that order, each as an Int32 count followed by every item's own
 * Serialize output, and Deserialize reads them back in the same order. This is the same per-list
 * layout that SerializeCollectionWith produces.
 */
using System.Collections.Generic;
using System.IO;

namespace CommonNetwork
{
	/// <summary>
	/// Класс для передачи персональных данных о пользователе.
	/// </summary>
	public class UserPersonalData : ISerializable
	{
		/// <summary>
		/// Входы клиента в систему для проверки на читы и тд.
		/// </summary>
		public List<UserLoginData> LoginData = new List<UserLoginData>();
		
		/// <summary>
		/// История изменений валюты пользователя.
		/// </summary>
		public List<UserCurrencyData> CurrencyHistory = new List<UserCurrencyData>();
		
		public List<UserPurchaseData> Purchases = new List<UserPurchaseData>();

		public UserPersonalData()
		{

		}

		#region ISerializable implementation

		public void Deserialize( BinaryReader reader )
		{
			// Items are appended to the lists created at field initialization without clearing
			// them first. Deserializing into an instance that already holds entries therefore
			// yields the old entries followed by the new ones.
			var countLogin = reader.ReadInt32( );
			for( int i = 0; i < countLogin; i++ )
			{
				var item = new UserLoginData( );

				item.Deserialize( reader );

				this.LoginData.Add( item );
			}

			var countCurrency = reader.ReadInt32( );
			for( int i = 0; i < countCurrency; i++ )
			{
				var item = new UserCurrencyData( );

				item.Deserialize( reader );

				CurrencyHistory.Add( item );
			}

			var countPurchase = reader.ReadInt32( );
			for( int i = 0; i < countPurchase; i++ )
			{
				var item = new UserPurchaseData( );

				item.Deserialize( reader );

				Purchases.Add( item );
			}
		}

		public void Serialize( BinaryWriter writer )
		{
			// The count written before each list must equal the number of items that follow it.
			// All three blocks must stay in this order for Deserialize to line up.
			writer.Write( this.LoginData.Count );
			for( int i = 0; i < LoginData.Count; i++ )
			{
				this.LoginData[i].Serialize( writer );
			}

			writer.Write( this.CurrencyHistory.Count );
			for( int i = 0; i < CurrencyHistory.Count; i++ )
			{
				CurrencyHistory[i].Serialize( writer );
			}

			writer.Write( this.Purchases.Count );
			for( int i = 0; i < Purchases.Count; i++ )
			{
				Purchases[i].Serialize( writer );
			}
		}

		#endregion
	}
}
