// Game server stand-in: the stand-in's own RSA key pair (a test key made for it). The client encrypts its device id
// with the public half (data/Resources/rsa_public_key.pem, read by src/RsaProvider.cs); the server decrypts with this.
namespace GameServerStandIn
{
	public static class ServerKey
	{
		public const string PrivatePem =
			"-----BEGIN PRIVATE KEY-----\n" +
			"MIIEvgIBADANBgkqhkiG9w0BAQEFAASCBKgwggSkAgEAAoIBAQCp0x+rzXFv4E+0\n" +
			"Yu5qinhYTV7FjnQHTlhUC98K3+4K93dflYIWTJ5T8EyyrYo96RoVdjLDDqJ+5uWO\n" +
			"CHUpnWeocUS+LBBtLo7kmuAXC7fqUiNBBADENJ460UDRGcLVIkXkE8KK/Ha6OdQU\n" +
			"TmTA/mONX0BhitC1wc59NH18WvTFiYygZUQfj8bPnccCzljd5l1JA+Le+2CA/NZB\n" +
			"Z/i8PuNVvZizyH2lQyHaNty/uYSyAYv1O4HEgQnqxP1yNAqPqpGvLMU0qyx14vNu\n" +
			"tmn22S1nSwEyMe0Dwvy54imz/q+Ko533cc+R9KDNJ3o0LLm1yvknQNASspkoVo+G\n" +
			"4/zraikBAgMBAAECggEAAk+O3gPW4A6Vjw8MjvMQ5aSx3i7Myd+pSIV71LZM0yXg\n" +
			"YDLU2RBUVDCQHptJZwPBuNqJoMlVcTQbmgXn8DfF1g8qgArx80Zfp+EqnO2qJDxX\n" +
			"YfZXu1O69nJr9xxqYAOOH2ccbc83H1wTlG4npU+g06bg5aLhqaN4N5BsB7HmJDzv\n" +
			"7FJjIYKvKaq2jWhSnpYyPRAOvE/oJpSSg6uFzUI4P0HEdN4tRP+mZyKYJlXX+fdM\n" +
			"P5xc7l13LZE921ryxi4FdDdLHJaIwk70RRymTg9bwQn+qZnWiOyd6kQbpQqvpEHd\n" +
			"vkBWtMqIrOI0KoGg9SuEvM+sXPZ15NmQjxlwRylptQKBgQDvNL/dEPEYb/jEG5Cy\n" +
			"tzs3Dx3A6U2o/HuypUI4Nlu3PjGnHKsE/vAup5fsDImG9C+rbnfZPr+GRQ9jsIkT\n" +
			"XJvum8gaFCMEEuCR5TbAak7BSgkwGO8kMlXDiRnzX0Un25EjbvAHWwLV5dPnMv+P\n" +
			"Ah5MiWhWjjTp0FDenPOycq3d7QKBgQC1v2IYyVgVHie2JcmXP8TSLp40zPHWGEjY\n" +
			"U5QRr0q7tVzNTuCSXUlKGZMEPcZ5GGKlMx8UeCZD+pA7EL3NwIA1fPdXjNx1Xkh6\n" +
			"ECkPnbfnzTwpNBoyK+JAwonMgB8sjbKF+4d2ypN/bSN5ib1uy/BzZNCaD8X/WVNx\n" +
			"bEWWcji05QKBgQCddGhy2MsKnfHvDIID0a7NwEqCiE/RU1kNL9DV9ZoLlYnTiYBd\n" +
			"Sn7JBxJuk5YXWjbirlV/j9k8RcsqgLLKJuSRfMOLvwOJk+90uZ9/qrpqaxR/L3qC\n" +
			"pgtkKaQGWgjIgrQX0dd30AWezKjef+hOt0NAeBZRG0xjN/dzgXa8WNZvxQKBgCBx\n" +
			"mJ5aGuoyJt6iIjlovcbTYZSFXUpdrWtIiC8b/phBiN5xjS8zjei3ZgIk0PA/BST+\n" +
			"Wjb6N8J80RBqLae0DG7/7ttnHteozAFWLy5FdlXf0jR8w4xfPxVWZOjnmikG5m56\n" +
			"dzUidnAR2HpSt0k3CKZgwcgutqadmIKv1EBGBY9tAoGBANXB9Yg9sXsttfkE3m+T\n" +
			"4p1gUJphExP+nE5AwS2e3ZqyKMPT5UqFFYxUiPB+hfmA5Qpquzkjy6RDHnBNsHNn\n" +
			"6RLgR1jizS3k2EcmItxXIYvMkQ+EIkkvIPL4J/7SRrCEt17jiPz/vYGvumkSMpKO\n" +
			"HYEEn5cosGvKvoJi4HTqocD2\n" +
			"-----END PRIVATE KEY-----\n";
	}
}
